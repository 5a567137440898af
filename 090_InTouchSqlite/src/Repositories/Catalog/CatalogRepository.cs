/*
 * Reads installation records through a database context and shapes them into two views: a snapshot
 * of every installed version of every application with a derived state, and a library catalog
 * pairing each app's latest successful staging with its latest in-progress or failed attempt. Each
 * public method opens its own unit of work and disposes it on return, and every private helper
 * runs its queries against that same context, so each result is fully built before the method
 * returns. The channel name comes from a staging record when one applies, otherwise from the
 * newest matching operation log row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InTouch.Conventions.Extensions;
using InTouch.Sqlite.Context;
using InTouch.DTO;
using InTouch.Sqlite.Extensions;
using InTouch.Domain;
using SemVersion = Semver.SemVersion;
using Microsoft.EntityFrameworkCore;
using Velnonor.Logging;
using InTouch.Sqlite.Services;
using InstallationStatus = InTouch.Domain.InstallationStatus;
using Resource = InTouch.DTO.Resource;

namespace InTouch.Sqlite.Repositories.Catalog;

/// <summary>
/// The context factory goes to the base repository, which supplies UnitOfWork. The logger and
/// serializer are kept in fields for the helpers below.
/// </summary>
internal class CatalogRepository(IContextFactory contextFactory, ILogger logger, ISerializer serializer)
    : BaseContextRepository(contextFactory), ICatalogRepository
{
    private readonly ILogger _logger = logger;

    /// <summary>
    /// Used only to decode the parameter list stored as text on operation failure rows.
    /// </summary>
    private readonly ISerializer _serializer = serializer;

    public CatalogSnapshot GetCatalogSnapshot()
    {
        // The context is disposed when this method returns, so GetAppsSnapshot must build its list
        // eagerly. It does, by looping into a List.
        using var context = UnitOfWork;
        // Still a query at this point, not a list. It yields one name per Applications row and
        // runs when GetAppsSnapshot enumerates it inside the open context.
        var applications = context.Applications.Select(app => app.Name);
        var appsSnapshot = GetAppsSnapshot(context, applications);

        return new CatalogSnapshot(appsSnapshot);
    }

    public LibraryCatalog GetLibraryCatalog()
    {
        using var context = UnitOfWork;
        // Both dictionaries are keyed by application name, which lets the union below line up an
        // app's current install with its last attempt.
        var stagedVersions = GetLastStagedVersionsWithSuccess(context);
        var onGoingOperationsOrFailures = GetLastFailureOrOnGoingOperation(context);

        var catalog = new LibraryCatalog();
        // An app appears once if it has a successful staging, an attempt, or both, and the missing
        // side is left null. Example: staged {A, B} and attempts {B, C} give three entries: A with
        // only Current, B with both, and C with only LastAttempt.
        stagedVersions.Keys.Concat(onGoingOperationsOrFailures.Keys).Distinct()
            .Select(app => new LibraryInfoDTO
            {
                Name = app,
                Current = stagedVersions.ContainsKey(app) ? stagedVersions[app] : null,
                LastAttempt = onGoingOperationsOrFailures.ContainsKey(app) ? onGoingOperationsOrFailures[app] : null
            }).Do(appInfo => catalog.Add(appInfo));

        return catalog;
    }

    /// <summary>
    /// Get the last staged versions with successful or warning operations for each app.
    /// </summary>
    /// <param name="context">Database context</param>
    /// <returns>A dictionary with the latest staged versions by app.</returns>
    private IDictionary<string, Installation> GetLastStagedVersionsWithSuccess(IDbContext context)
    {

        // These are the distinct application ids that have at least one staging record with status
        // Succeeded or Warning.
        var appIds = context.StagingRecords
            .Where(stagedRecord => (
                stagedRecord.Status == StageStatus.Succeeded ||
                stagedRecord.Status == StageStatus.Warning))
            .Select(stagedRecord => stagedRecord.ApplicationId)
            .Distinct();

        // This picks one record per application id. The ApplicationId sort is constant within an
        // id, and Status sorts before Date. So the record kept is the newest one of whichever of
        // the two statuses orders first in StageStatus, not necessarily the newest overall. ToList
        // ends the database query, and the projection then runs in memory. ToDictionary throws if
        // two application ids share a name.
        var stagedVersions = appIds
            .SelectMany(applicationId =>
                context.StagingRecords
                    .Where(record => record.ApplicationId == applicationId)
                    .Where(record =>
                        record.Status == StageStatus.Succeeded ||
                        record.Status == StageStatus.Warning)
                    .OrderBy(record => record.ApplicationId)
                    .ThenBy(record => record.Status)
                    .ThenByDescending(stagedRecord => stagedRecord.Date)
                    .Take(1)
            )
            .ToList()
            .Select(stagedAppRecord => new
            {
                stagedAppRecord.Application.Name,
                Installation = new Installation
                {
                    Channel = stagedAppRecord.Channel.Name,
                    Version = stagedAppRecord.InstalledVersion.Version,
                    Status = stagedAppRecord.Status == StageStatus.Succeeded
                        ? InTouch.DTO.InstallationStatus.Installed
                        : InTouch.DTO.InstallationStatus.Warning,
                    Exe = stagedAppRecord.InstalledVersion.Exe,
                    ExeArgs = stagedAppRecord.InstalledVersion.ExeArgs,
                    Type = stagedAppRecord.InstalledVersion.Type,
                    CommercialVersion = stagedAppRecord.InstalledVersion.CommercialVersion,
                    SalesForceProductVersion = stagedAppRecord.InstalledVersion.SalesForceProductVersion,
                    Date = stagedAppRecord.Date,
                    Properties = stagedAppRecord.InstalledVersion.Properties.ToDictionary(d => d.Key, d => d.Value)
                }
            })
            .ToDictionary(t => t.Name, t => t.Installation);

        return stagedVersions;
    }

    /// <summary>
    /// Get the last failure or ongoing operation for each app in the installed versions
    /// and operations logs failures.
    /// </summary>
    /// <param name="context">Db context</param>
    /// <returns>A dictionary with the latest attempt by app.</returns>
    private IDictionary<string, OperationAttempt> GetLastFailureOrOnGoingOperation(IDbContext context)
    {
        // This keeps the installed versions that pass WhereIsInstalling, grouped by app name with
        // the newest Date per group. ToList materializes them before the projection, because the
        // projection calls GetChannelFromOperationLogs, which issues one more query per row. Every
        // entry here is reported as InProgress.
        var installs = context.InstalledVersions
            .Include(iv => iv.Application)
            .WhereIsInstalling()
            .GroupBy(iv => iv.Application.Name, iv => iv)
            .Select(grp => grp.OrderByDescending(iv => iv.Date).First())
            .ToList()
            .Select(installedVersion => new
            {
                installedVersion.Application.Name,
                Operation = new OperationAttempt
                {
                    Channel = GetChannelFromOperationLogs(context, installedVersion),
                    Version = installedVersion.Version,
                    CommercialVersion = installedVersion.CommercialVersion,
                    SalesForceProductVersion = installedVersion.SalesForceProductVersion,
                    Status = InTouch.DTO.InstallationStatus.InProgress,
                    Date = installedVersion.Date,
                    Properties = installedVersion.Properties.ToDictionary(d => d.Key, d => d.Value)
                }
            })
            .ToDictionary(t => t.Name, t => t.Operation);

        // All failure rows are loaded and then mapped in memory. ToDictionary throws
        // ArgumentException on a repeated key, so this expects at most one failure row per app
        // name.
        var lastFailure = context.OperationsFailure
            .ToList()
            .Select(f =>
            {
                // Inside this lambda, context is the operation context derived from the failure
                // type. It shadows the database context parameter.
                var context = f.Type.ConvertToOperationContext();
                // A null code, or a string that names no OperationExitCodeEnum member, falls back
                // to Failed. Enum.TryParse also accepts numeric strings, even ones that match no
                // defined member.
                var code = Enum.TryParse<OperationExitCodeEnum>(f.Code, out var codeEnum)
                    ? codeEnum
                    : OperationExitCodeEnum.Failed;
                // A failure recorded against a version whose current status is Staged is reported
                // as Installed. Any other status is reported as Failed.
                var status = f.InstalledVersion.Status == InstallationStatus.Staged
                    ? InTouch.DTO.InstallationStatus.Installed
                    : InTouch.DTO.InstallationStatus.Failed;
                // A null deserialization result becomes an empty list, so Parameters is never
                // null.
                var parameters = _serializer.Deserialize<IReadOnlyCollection<string>>(f.Parameters) ?? new List<string>();
                var relatedApps = f
                    .InstalledVersion
                    .RelatedApps.Select(app => app.Application.Name)
                    .ToList();

                var operation = new OperationAttempt
                {
                    Channel = f.Channel,
                    Version = f.InstalledVersion.Version,
                    CommercialVersion = f.InstalledVersion.CommercialVersion,
                    SalesForceProductVersion = f.InstalledVersion.SalesForceProductVersion,
                    Status = status,
                    Date = f.Date,
                    Type = f.InstalledVersion.Type,
                    Exe = f.InstalledVersion.Exe,
                    ExeArgs = f.InstalledVersion.ExeArgs,
                    Context = context,
                    Code = code,
                    Parameters = parameters,
                    RelatedApps = relatedApps,
                    Properties = f.InstalledVersion.Properties.ToDictionary(d => d.Key, d => d.Value)
                };
                return new
                {
                    f.InstalledVersion.Application.Name,
                    Operation = operation
                };
            })
            .ToDictionary(t => t.Name, t => t.Operation);

        // An app name may appear in both dictionaries. An app with both an installing version and
        // a failure row keeps the installing entry.
        return new[] { installs, lastFailure }
            .SelectMany(dict => dict)
            .GroupBy(pair => pair.Key)
            .ToDictionary(grp => grp.Key, grp => grp.First().Value);
    }

    /// <summary>
    /// This maps an installed version to the App shape. Channel is left unset because
    /// GetVersionSnapshot fills it according to the version's status. Related apps and resources
    /// are copied into arrays.
    /// </summary>
    private static App GetAppFromInstalledVersion(InstalledVersion version) => new()
    {
        Name = version.Application.Name,
        FullVersion = version.Version,
        CommercialVersion = version.CommercialVersion,
        SalesForceProductVersion = version.SalesForceProductVersion,
        ExecutablePath = version.Exe,
        ApplicationType = version.Type,
        Related = version
            .RelatedApps
            .Select(related => new BasicAppInfo(related.Application.Name, related.MinVersion))
            .ToArray(),
        Resources = version
            .Resources
            .Select(resource => new Resource
            {
                Name = resource.Name,
                Content = resource.Resource.Content
            })
            .ToArray()
    };

    private List<AppSnapshot> GetAppsSnapshot(IDbContext context, IQueryable<string> apps)
    {
        var snapshots = new List<AppSnapshot>();

        // This enumerates the name query from GetCatalogSnapshot and produces one snapshot per
        // application name.
        foreach (var app in apps)
        {
            var snapshot = GetAppSnapshot(context, app);
            snapshots.Add(snapshot);
        }

        return snapshots;
    }

    /// <summary>
    /// Based in a app name, using the database current context obtains all the AppSnapshots.
    /// </summary>
    /// <param name="context">Db context.</param>
    /// <param name="app">Application name.</param>
    /// <returns>The app snapshot.</returns>
    private AppSnapshot GetAppSnapshot(IDbContext context, string app)
    {
        // AsEnumerable makes the loop below run client side. Each version then triggers further
        // queries on the same context through GetVersionSnapshot.
        var versionsSnapshot = context
            .InstalledVersions
            .Where(version => version.Application.Name == app)
            .AsEnumerable();

        // The current staging is looked up once per app and shared by all its versions. It is the
        // newest Succeeded staging record for the app name, or null when there is none.
        var stageRecord = GetCurrentStagingFor(app, context);
        var versions = new List<VersionSnapshot>();

        foreach (var version in versionsSnapshot)
        {
            var versionSnapshot = GetVersionSnapshot(context, version, stageRecord);
            versions.Add(versionSnapshot);
        }

        return new AppSnapshot(versions);
    }

    /// <summary>
    /// The version's installation status decides both the snapshot state and where the channel name
    /// is read from.
    /// </summary>
    private VersionSnapshot GetVersionSnapshot(
        IDbContext context,
        InstalledVersion version,
        StagingRecord? stagedRecord)
    {
        var appInfo = GetAppFromInstalledVersion(version);

        VersionSnapshotState state;

        switch (version.Status)
        {
            case InstallationStatus.Staged:
                // The == here compares references. It matches when the context hands back the same
                // tracked instance for the row that the current staging record points at.
                if (stagedRecord != null && version == stagedRecord.InstalledVersion)
                {
                    appInfo.Channel = stagedRecord.Channel.Name;
                    state = VersionSnapshotState.Current;
                }
                else
                {
                    // A staged version that is not the current one takes its own newest staging
                    // record. GetStagingRecord returns null when none exists.
                    var stage = GetStagingRecord(version, context);
                    var stageFound = stage != null;
                    // With no staging record, the channel falls back to the operation logs. That
                    // lookup may also yield null.
                    appInfo.Channel = stageFound ? stage!.Channel.Name : GetChannelFromOperationLogs(context, version);
                    // IsStaging wins over IsFailed, and no staging record at all gives None.
                    // Example: a staged version with no staging row gets state None and a channel
                    // read from the logs.
                    state = (stageFound && stage!.IsStaging())
                        ? VersionSnapshotState.InProgress
                        : (stageFound && stage!.IsFailed())
                            ? VersionSnapshotState.Failed
                            : VersionSnapshotState.None;
                }

                break;
            // Every status from here through FailedToApplyRetentionPolicy is reported as
            // Incomplete, with the channel read from the operation logs.
            case InstallationStatus.BackedUp:
            case InstallationStatus.Downloaded:
            case InstallationStatus.UnInstalled:
            case InstallationStatus.Failed:
            case InstallationStatus.Warning:
            case InstallationStatus.FailureRollback:
            case InstallationStatus.ReadyForInstallation:
            case InstallationStatus.InstalledRelatedApps:
            case InstallationStatus.DownloadedFiles:
            case InstallationStatus.CreatedVersionFolder:
            case InstallationStatus.FontsInstalled:
            case InstallationStatus.InstalledPreRequisites:
            case InstallationStatus.PreRequisitesRequireRestart:
            case InstallationStatus.PreRequisitesOperational:
            case InstallationStatus.FailedToRemoveApp:
            case InstallationStatus.FailedToInstallRelatedApps:
            case InstallationStatus.FailedToRemoveRelatedAppsLink:
            case InstallationStatus.FailedToDownloadFiles:
            case InstallationStatus.FailedToRemoveOrphanFiles:
            case InstallationStatus.FailedToCreateVersionFolder:
            case InstallationStatus.FailedToRemoveVersionFolder:
            case InstallationStatus.FailedToInstallFonts:
            case InstallationStatus.FailedToRemoveFonts:
            case InstallationStatus.FailedToInstallPreRequisites:
            case InstallationStatus.FailedToRemovePreRequisitesLog:
            case InstallationStatus.FailedToApplyRetentionPolicy:
                state = VersionSnapshotState.Incomplete;
                appInfo.Channel = GetChannelFromOperationLogs(context, version);
                break;
            // These statuses are reported as Valid, with the channel read from the operation logs.
            case InstallationStatus.UnStaged:
            case InstallationStatus.Installed:
            case InstallationStatus.WarningRollback:
            case InstallationStatus.Registered:
            case InstallationStatus.UnRegistered:
            case InstallationStatus.Verified:
            case InstallationStatus.NotVerified:
            case InstallationStatus.SoftUnInstalled:
            case InstallationStatus.ServicesRolledback:
            case InstallationStatus.ServicesInformed:
            case InstallationStatus.Updated:
                state = VersionSnapshotState.Valid;
                appInfo.Channel = GetChannelFromOperationLogs(context, version);
                break;
            // A soft uninstall in progress is its own state, UnInstalling.
            case InstallationStatus.SoftUninstalling:
                state = VersionSnapshotState.UnInstalling;
                appInfo.Channel = GetChannelFromOperationLogs(context, version);
                break;
            // InProgress and any status not listed above throw. A single such row makes the whole
            // GetCatalogSnapshot call fail.
            case InstallationStatus.InProgress:
            default:
                throw new ArgumentOutOfRangeException();
        }

        return new VersionSnapshot
        {
            App = appInfo,
            State = state
        };
    }

    private string GetChannelFromOperationLogs(IDbContext context, InstalledVersion installation)
    {
        // This returns the channel of the newest log row whose app name and version match the
        // installation, or null when no row matches.
        var queryResults = context
            .OperationsLogs
            .Where(operation => operation.App == installation.Application.Name
                                && operation.Version == installation.Version)
            .OrderByDescending(operation => operation.Date)
            .Select(operation => operation.Channel)
            .FirstOrDefault();

        // A missing log is only logged as a warning, and the method still returns null. Callers
        // then store a null channel.
        if (queryResults == null)
        {
            _logger.Warn(
                $"Operation log not found for {installation.Application.Name} {installation.Version}");
        }

        return queryResults;
    }

    /// <summary>
    /// Get the staging record for a installed version.
    /// </summary>
    /// <param name="version">Installed version.</param>
    /// <param name="context">Db context.</param>
    /// <returns>The last staging record for that version.</returns>
    private static StagingRecord GetStagingRecord(InstalledVersion version, IDbContext context)
        => context.StagingRecords
            .OrderByDescending(record => record.Date)
                .FirstOrDefault(record => record.InstalledVersion == version)!;

    /// <summary>
    /// Get the current staging record for an App.
    /// </summary>
    /// <param name="app">App name.</param>
    /// <param name="context">Db context.</param>
    /// <returns>The current staging record for that app.</returns>
#nullable disable
    private static StagingRecord GetCurrentStagingFor(string app, IDbContext context)
        => context.StagingRecords
            .Where(record => record.Application.Name == app)
            .OrderByDescending(record => record.Date)
                .FirstOrDefault(record => record.Status == StageStatus.Succeeded);
}
