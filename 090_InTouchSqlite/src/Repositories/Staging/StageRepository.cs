/*
 * Keeps per-application staging history in SQLite through Entity Framework Core. Each staging
 * record links an application, an installed version, a channel, a status and a UTC date.
 * StartStagingVersion and UpdateStagingStatus first make sure the channel row exists and is saved.
 * They then change or add records in a second context and save it once at the end. The read
 * methods either pick the newest record by Date or the record whose status is Staged. They compare
 * version strings as semantic versions using SemVersion with SemVersionStyles.Any, so a string
 * that cannot be parsed makes those methods throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InTouch.Sqlite.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using InTouch.Domain;
using Semver;

namespace InTouch.Sqlite.Repositories.Staging;

internal class StageRepository(IContextFactory contextFactory) : BaseContextRepository(contextFactory), IStageRepository
{
    /// <summary>
    /// The pending changes are applied in this order: any currently Staged record for the app is
    /// marked Downgraded, then the record for this version and channel is updated or added. Nothing
    /// is written until the single save at the end.
    /// </summary>
    public async Task StartStagingVersion(string app, string version, string channel)
    {
        // This runs first and saves in its own context because StartStaging looks the channel up
        // with Single, which throws if no row has that name.
        await EnsureChannel(channel);
        using var context = UnitOfWork;
        UnstagePreviousVersion(app, context);
        UpdateStageStatus(app, version, channel, StageStatus.NotStaged, context);
        await SaveAsync(context);
    }

    /// <summary>
    /// Adds a Channel row with this name unless one already exists, and saves it at once.
    /// </summary>
    private async Task EnsureChannel(string channel)
    {
        using var context = UnitOfWork;
        if (context.Channels.Any(ch => ch.Name == channel))
        {
            return;
        }
        context.Channels.Add(new Channel { Name = channel });
        _ = await SaveAsync(context);
    }

    /// <summary>
    /// Unlike StartStagingVersion, this leaves the currently Staged record of the app untouched.
    /// </summary>
    public async Task UpdateStagingStatus(string app, string version, string channel, StageStatus newStatus)
    {
        await EnsureChannel(channel);
        using var context = UnitOfWork;
        UpdateStageStatus(app, version, channel, newStatus, context);
        await SaveAsync(context);
    }

    public StageStatus GetStagingStatus(string app, string version, string channel)
    {
        using var context = UnitOfWork;
        var stagedVersion = GetStagedVersion(app, context.StagingRecords);
        // Returns Staged only if the app's Staged record has both this version and this channel
        // name. For example, if "2.0.0" is staged on "beta", asking about "2.0.0" on "stable"
        // gives NotStaged.
        return stagedVersion == null ? StageStatus.NotStaged : stagedVersion.Channel == channel && stagedVersion.Version == version ? StageStatus.Staged : StageStatus.NotStaged;
    }

    /// <summary>
    /// An empty app name returns the Staged records of every application. The records are loaded
    /// with ToList before the StagingResume values are built, so that projection runs in memory.
    /// </summary>
    public ICollection<StagingResume> GetStagedApplications(string app = "")
    {
        using var context = UnitOfWork;
        return context.StagingRecords.Where(record => record.Status == StageStatus.Staged && (string.IsNullOrEmpty(app) || record.Application.Name == app)).ToList().Select(record =>
            new StagingResume
            (
                record.Application.Name,
                record.InstalledVersion.Version,
                record.Channel.Name,
                record.InstalledVersion.SalesForceProductVersion,
                record.InstalledVersion.Exe,
                record.InstalledVersion.Properties.ToDictionary(prop => prop.Key, prop => prop.Value),
                record.Status,
                record.InstalledVersion.RelatedApps.Select(ra => ra.Application.Name)
            )
        ).ToList();
    }

    /// <summary>
    /// Returns false when the app has nothing Staged. For example, if "1.2.0" is staged and version
    /// is "1.1.5", CompareSortOrderTo returns a positive value and the result is true.
    /// </summary>
    public bool IsStagedVersionHigherOrEqual(string app, string version)
    {
        using var context = UnitOfWork;
        var configAppVersion = SemVersion.Parse(version, SemVersionStyles.Any);
        var stagedVersion = GetStagedVersion(app, context.StagingRecords);
        return stagedVersion != null && SemVersion.Parse(stagedVersion.Version, SemVersionStyles.Any).CompareSortOrderTo(configAppVersion) >= 0;
    }

    /// <summary>
    /// Looks up the related apps declared by this app version and their minimum versions, and
    /// checks each one against the version currently Staged for that related app.
    /// </summary>
    public bool RelatedAppsRequirementsFulfilled(string app, string version)
    {
        using var context = UnitOfWork;
        var appStagedVersionRelatedApps = context.InstalledVersions
            .Where(installedVersion => installedVersion.Application.Name == app && installedVersion.Version == version)
            .SelectMany(installedVersion => installedVersion.RelatedApps,
                (installedVersion, relatedApp) => new { relatedApp.ApplicationId, relatedApp.MinVersion });

        // This is an inner join, so a related app with no Staged record drops out and does not
        // fail the check. If nothing remains, All returns true.
        var relatedAppsStagingStatus = appStagedVersionRelatedApps
            .Join(context.StagingRecords, relatedApp => relatedApp.ApplicationId,
                stagingRecord => stagingRecord.ApplicationId, (relatedApp, stagingRecord) => new { relatedApp, stagingRecord })
            .Where(h => h.stagingRecord.Status == StageStatus.Staged).ToList()
            .Select(h => new { h.stagingRecord.ApplicationId, StagedVersion = h.stagingRecord.InstalledVersion.Version, RelatedAppMinVersion = h.relatedApp.MinVersion }).ToList();

        // For example, a MinVersion of "2.0.0" is met by a staged "2.1.0" but not by a staged
        // "1.9.0".
        return relatedAppsStagingStatus.All(x => SemVersion.Parse(x.StagedVersion, SemVersionStyles.Any).CompareSortOrderTo(SemVersion.Parse(x.RelatedAppMinVersion, SemVersionStyles.Any)) >= 0);
    }

    /// <summary>
    /// Returns false if any Staged version of any app lists this app as a related app with a
    /// MinVersion above the proposed version. For example, if staged app B requires this app at
    /// "3.0.0" or higher, proposing "2.5.0" gives false.
    /// </summary>
    public bool CanStageVersion(string app, string version)
    {
        using var context = UnitOfWork;
        var appVersionParsed = SemVersion.Parse(version, SemVersionStyles.Any);
        var stagedVersionRelatedApps = context.StagingRecords
            .Where(stageRecord => stageRecord.Status == StageStatus.Staged)
            .SelectMany(stageRecord => stageRecord.InstalledVersion.RelatedApps,
                (stageRecord, appStagedVersionRelatedApp) => new { stageRecord, appStagedVersionRelatedApp })
            .Where(h => h.appStagedVersionRelatedApp.Application.Name == app);

        return !stagedVersionRelatedApps.ToList().Select(record =>
            new { Name = record.appStagedVersionRelatedApp.Application.Name, record.appStagedVersionRelatedApp.MinVersion }).Any(record => (SemVersion.Parse(record.MinVersion, SemVersionStyles.Any).CompareSortOrderTo(appVersionParsed) > 0));
    }

    /// <summary>
    /// True only when the app's newest record by Date has exactly this version and channel name.
    /// </summary>
    public bool IsLastStagingAttempt(string app, string version, string channel)
    {
        using var context = UnitOfWork;
        return GetIfLastStagingAttempt(app, version, channel, context) != null;
    }

    public StagingResume GetLastUnstagedVersion(string app)
    {
        using var context = UnitOfWork;
        return GetLastUnstagedVersion(app, context);
    }

    /// <summary>
    /// Collects the app's Staged or Downgraded records whose installed version is Untouched and
    /// groups them by version. An empty version matches every version.
    /// </summary>
    public ICollection<(string Version, string Channel, bool Staged)> GetVersionToRepair(string app, string version)
    {
        using var context = UnitOfWork;
        var groupedVersions =
            context.StagingRecords
                .OrderByDescending(record => record.Status == StageStatus.Staged)
                .ThenByDescending(record => record.Date)
                .Where(record => record.Application.Name == app)
                .Where(record => record.InstalledVersion != null &&
                                 record.InstalledVersion.Status == InstalledVersionStatus.Untouched)
                .Where(record => string.IsNullOrEmpty(version) || record.InstalledVersion.Version == version)
                .Where(record => record.Status == StageStatus.Downgraded || record.Status == StageStatus.Staged)
                .GroupBy(record => record.InstalledVersion.Version);

        // The first record of each group supplies its channel name and its Staged flag. The
        // ordering (Staged first, then newest) is applied before grouping.
        var channelsPerVersion = groupedVersions
            .Select(channelsPerVersion => new
            {
                version = channelsPerVersion.Key,
                firstChannel = channelsPerVersion.First()
            })
            .ToList().Select(versionToValidate =>
                (versionToValidate.version, versionToValidate.firstChannel.Channel.Name, versionToValidate.firstChannel.Status == StageStatus.Staged));

        // Distinct drops duplicate version, channel and flag tuples.
        return channelsPerVersion.Distinct().ToList();
    }

    /// <summary>
    /// Deletes every staging record of this app and version on every channel, and saves.
    /// </summary>
    public async Task RemoveStageInfo(string app, string version)
    {
        using var context = UnitOfWork;
        var stagingRecords = context.StagingRecords.Where(record => record.Application.Name == app && record.InstalledVersion != null && record.InstalledVersion.Version == version).ToList();

        context.StagingRecords.RemoveRange(stagingRecords);

        await SaveAsync(context);
    }

    /// <summary>
    /// Returns the newest record with (null, null) when the app has no records, and pairs a Staged
    /// record with null. Otherwise it pairs the newest record with the newest Downgraded record.
    /// </summary>
    public (StagingResume CurrentVersion, StagingResume LastVersion) GetStagingRecordsToRevert(string app)
    {
        using var context = UnitOfWork;
        var lastStagedVersion = context.StagingRecords
            .Include(sr => sr.Application)
            .Include(sr => sr.InstalledVersion)
            .Include(sr => sr.Channel)
            .Where(record => record.Application.Name == app)
            .OrderByDescending(record => record.Date)
            .Select(record =>
                new StagingResume
                (
                    record.Application.Name,
                    record.InstalledVersion.Version,
                    record.Channel.Name,
                    record.InstalledVersion.SalesForceProductVersion,
                    record.Status
                )).FirstOrDefault();

        if (lastStagedVersion == null)
        {
            return (null, null);
        }

        if (lastStagedVersion.Status == StageStatus.Staged)
        {
            return (lastStagedVersion, null);
        }

        var lastUnstagedVersion = GetLastUnstagedVersion(app, context);

        // A Downgraded record with the same version as the newest record is returned as null, so
        // the caller never gets the same version twice.
        return (lastStagedVersion, lastUnstagedVersion?.Version != lastStagedVersion.Version ? lastUnstagedVersion : null);
    }

    /// <summary>
    /// Returns the app's newest record only if it matches both version and channel name, and null
    /// otherwise.
    /// </summary>
    private static StagingRecord GetIfLastStagingAttempt(string app, string version, string channel, IDbContext context)
    {
        var lastStagedRecord = context.StagingRecords
            .Where(stageRecord => stageRecord.Application.Name == app)
            .OrderByDescending(record => record.Date)
            .FirstOrDefault();

        return lastStagedRecord != null &&
                lastStagedRecord.InstalledVersion.Version == version && lastStagedRecord.Channel.Name == channel
            ? lastStagedRecord
            : null;
    }

    /// <summary>
    /// Returns the newest Downgraded record of the app as a full StagingResume, including exe,
    /// properties and related app names, or null if there is none.
    /// </summary>
    private static StagingResume GetLastUnstagedVersion(string app, IDbContext context)
    {
        var lastStagedVersion = context.StagingRecords
            .Where(sv => sv.Application.Name == app && sv.Status == StageStatus.Downgraded)
            .OrderByDescending(sv => sv.Date)
            .FirstOrDefault();

        return lastStagedVersion == null ? null : new StagingResume
            (
            lastStagedVersion.Application.Name,
            lastStagedVersion.InstalledVersion.Version,
            lastStagedVersion.Channel.Name,
            lastStagedVersion.InstalledVersion.SalesForceProductVersion,
            lastStagedVersion.InstalledVersion.Exe,
            lastStagedVersion.InstalledVersion.Properties.ToDictionary(prop => prop.Key, prop => prop.Value),
            lastStagedVersion.Status,
            lastStagedVersion.InstalledVersion.RelatedApps.Select(ra => ra.Application.Name).ToList()
            );
    }

    /// <summary>
    /// Only the first Staged record found is changed. The change is saved by the caller.
    /// </summary>
    private static void UnstagePreviousVersion(string app, IDbContext context)
    {
        var stagedVersion = context.StagingRecords
            .FirstOrDefault(stageRecord => stageRecord.Application.Name == app && stageRecord.Status == StageStatus.Staged);
        if (stagedVersion == null)
        {
            return;
        }

        stagedVersion.Status = StageStatus.Downgraded;
    }

    private static int SqlUniqueConstraintFailedErrorCode = 2067;

    /// <summary>
    /// If the app's newest record is for a different version or channel, a new NotStaged record is
    /// added and newStatus is not applied.
    /// </summary>
    private void UpdateStageStatus(string app, string version, string channel, StageStatus newStatus, IDbContext context)
    {
        var latestStagingRecord = GetIfLastStagingAttempt(app, version, channel, context);
        if (latestStagingRecord == null)
        {
            StartStaging(app, version, channel, context);
            return;
        }

        // If the newest record is in an in-progress or success state, it is updated in place with
        // the new status and a fresh date. If it is in a failure or revert state, a new record is
        // started instead. Any other status throws.
        Action getActionToExecute = latestStagingRecord.Status switch
        {
            StageStatus.NotStaged or StageStatus.Started or StageStatus.Downloaded or StageStatus.DownloadCompleted
                or StageStatus.Applied or StageStatus.ApplyCompleted or StageStatus.Validated or
                StageStatus.ValidateCompleted
                or StageStatus.Staged or StageStatus.Download or StageStatus.Apply or StageStatus.Validate or StageStatus.Downgraded
                or StageStatus.ReadyForStage or StageStatus.SoftLinkedVersion or StageStatus.PostInstallHooksFinished
                or StageStatus.ShortcutsCreated or StageStatus.AppAddedToRegistry or StageStatus.FirewallRulesUpdated =>
                () =>
                {
                    latestStagingRecord.Status = newStatus;
                    latestStagingRecord.Date = DateTimeOffset.UtcNow;
                },
            StageStatus.DownloadFailed or StageStatus.ApplyFailed or StageStatus.ApplyCancel
                or StageStatus.ValidationFailed or StageStatus.Reverted
                or StageStatus.RevertFailed or StageStatus.Failed or StageStatus.RevertCompleted
                or StageStatus.RevertFailedRevertFailed or StageStatus.RevertFailedRevertCompleted
                or StageStatus.FailedToRemoveStagedApp or StageStatus.FailedLinkingToVersion or StageStatus.FailedUnlinkingVersion
                or StageStatus.FailedPostInstallHooks or StageStatus.FailedRemovingPostInstallHooks or StageStatus.FailedCreatingShortcuts
                or StageStatus.FailedRemovingShortcuts or StageStatus.FailedAddingAppToRegistry or StageStatus.FailedRemovingAppFromRegistry
                or StageStatus.FailedUpdatingFirewallRules or StageStatus.FailedRemovingFirewallRules
                or StageStatus.FailedStartingWindowsService or StageStatus.FailedRemovingWindowsService =>
                () => StartStaging(app, version, channel, context),
            _ => () => throw new ArgumentOutOfRangeException(nameof(latestStagingRecord.Status), latestStagingRecord.Status, null)
        };

        getActionToExecute();
    }

    /// <summary>
    /// Adds a NotStaged record for the app's Untouched installed version that matches the given
    /// version. It does nothing if there is no such installation.
    /// </summary>
    private static void StartStaging(string app, string version, string channel, IDbContext context)
    {
        // SingleOrDefault throws if more than one Untouched installation matches.
        var installation = context.InstalledVersions.SingleOrDefault(installation =>
            installation.Application.Name == app && installation.Version == version &&
            installation.Status == InstalledVersionStatus.Untouched);

        if (installation == null)
        {
            return;
        }

        var currentStagedVersion = GetStagedVersion(app, context.StagingRecords);

        var isAppAlreadyStaged = currentStagedVersion != null;
        var isSameVersionAlreadyStaged = currentStagedVersion != null && currentStagedVersion.Version == installation.Version;
        var isSameChannelAlreadyStaged = isSameVersionAlreadyStaged && currentStagedVersion.Channel == channel;

        // Throws only when the same version is already Staged on the same channel. If the same
        // version is Staged on a different channel, a new record is still added.
        if (isAppAlreadyStaged && isSameVersionAlreadyStaged && isSameChannelAlreadyStaged)
        {
            throw new InvalidOperationException($"Name '{app}' with version '{version}' in '{channel}' is already staged");
        }

        var channelEntity = context.Channels.Single(ch => ch.Name == channel);
        var stagingRecord = new StagingRecord
        {
            ApplicationId = installation.ApplicationId,
            ChannelId = channelEntity.Id,
            InstalledVersionId = installation.Id,
            Status = StageStatus.NotStaged,
            Date = DateTimeOffset.UtcNow
        };

        context.StagingRecords.Add(stagingRecord);
    }

    /// <summary>
    /// An empty app name matches any application. FirstOrDefault has no ordering, so if several
    /// records are Staged, which one is returned is not fixed.
    /// </summary>
    private static StagingResume GetStagedVersion(string app, IQueryable<StagingRecord> stagingRecords)
    {
        return stagingRecords
            .Include(sr => sr.Application)
            .Include(sr => sr.InstalledVersion)
            .Include(sr => sr.Channel)
            .Where(record => record.Status == StageStatus.Staged && (string.IsNullOrEmpty(app) || record.Application.Name == app))
            .Select(record =>
                new StagingResume
                (
                    record.Application.Name,
                    record.InstalledVersion.Version,
                    record.Channel.Name,
                    record.InstalledVersion.SalesForceProductVersion,
                    record.Status
                )).FirstOrDefault();
    }
}
