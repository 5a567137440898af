/*
 * Records and queries which applications and versions are installed, using an Entity Framework
 * context. Each public method opens its own context from UnitOfWork in a using scope, reads or
 * changes rows, and calls SaveAsync when it writes. The private static helpers work inside the
 * caller's context and leave saving to the caller. UpdateInstalledVersionStatus creates a version
 * row the first time a version is seen. The linking, unlinking and removal methods look that row
 * up with Single, so they throw if it does not exist yet. Install and uninstall checks are decided
 * against Staged staging records and the related-app minimum versions stored on each version.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.Domain.Extensions;
using InTouch.Sqlite.Context;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Services;
using Microsoft.EntityFrameworkCore;
using Semver;

using Shortcut = InTouch.DataServicesClient.DTOs.Manifests.Shortcut;

namespace InTouch.Sqlite.Repositories.Applications;

/// <summary>
/// Versions are matched by application name plus the exact version string. As a result, "1.0" and
/// "1.0.0" are different rows here, even though they compare equal once parsed as semantic
/// versions.
/// </summary>
internal class ApplicationRepository : BaseContextRepository, IApplicationRepository
{
    /// <summary>
    /// Read only by GetPreRequisitesWaitingForReboot, for the time of the last reboot.
    /// </summary>
    private readonly ISystemDetails _systemDetailsManager;

    public ApplicationRepository(IContextFactory contextFactory, ISystemDetails systemDetailsManager) : base(contextFactory)
    {
        _systemDetailsManager = systemDetailsManager;
    }

    public InstallationStatus GetVersionInstallStatus(string app, string version)
    {
        using (var context = UnitOfWork)
        {
            // A null or empty version returns Removed without querying, and so does an unknown app
            // or version. SingleOrDefault throws if two rows share the same app name and version.
            if (string.IsNullOrEmpty(version))
            {
                return InstallationStatus.Removed;
            }

            var installedVersion = context.InstalledVersions
                .SingleOrDefault(appVersion => appVersion.Application.Name == app && appVersion.Version == version);

            return installedVersion?.Status ?? InstallationStatus.Removed;
        }
    }

    public async Task RelateApps(string app, string version, IReadOnlyCollection<(string related, string minVersion)> relatedApps)
    {
        using var context = UnitOfWork;
        // Relating an app to itself is refused before any row is read.
        if (relatedApps.Any(related => related.Item1 == app))
        {
            throw new InvalidOperationException($"Cannot relate {app} to itself.");
        }

        var installedVersion = context.InstalledVersions.Single(installedVersion => installedVersion.Application.Name == app && installedVersion.Version == version);

        // Each requested relation is paired with every Application, and only pairs whose names
        // match are kept. Related names with no Application row are therefore dropped silently.
        // Example: relating to ("Viewer","2.0") and ("Missing","1.0") when only Viewer exists adds
        // one requisite.
        foreach (var relation in relatedApps.SelectMany(related => context.Applications, (related, application) => new { related, application }).Where(b => b.application.Name == b.related.Item1).Select(b => new { ApplicationId = b.application.Id, MinVersion = b.related.Item2 }).ToList())
        {
            // An app that is already related keeps its stored MinVersion, and the requested one is
            // ignored. Example: a stored Viewer 1.0 plus a request for Viewer 2.0 leaves 1.0.
            if (installedVersion.RelatedApps.All(ra => !(ra.ApplicationId == relation.ApplicationId)))
            {
                installedVersion.RelatedApps.Add(new RelatedAppRequisite
                {
                    ApplicationId = relation.ApplicationId,
                    MinVersion = relation.MinVersion
                });
            }
        }

        await SaveAsync(context);
    }

    public async Task RemoveAppRelations(string app, string version)
    {
        using var context = UnitOfWork;
        // Single throws when the version row is missing. A version with no related apps returns
        // without saving.
        var installedVersion = context.InstalledVersions.Single(versionInstalled => versionInstalled.Application.Name == app && versionInstalled.Version == version);
        if (!installedVersion.RelatedApps.Any())
        {
            return;
        }

        context.RelatedAppRequisites.RemoveRange(installedVersion.RelatedApps);

        await SaveAsync(context);
    }

    public async Task LinkFilesToVersion(string app, string version, IReadOnlyCollection<ManifestFile> files, IReadOnlyCollection<ManifestFile> plugins, IReadOnlyCollection<ManifestFile> preRequisites, IReadOnlyCollection<Font> fonts)
    {
        using var context = UnitOfWork;
        var installingVersion = context.InstalledVersions.Single(installedVersion => installedVersion.Application.Name == app && installedVersion.Version == version);
        // Plugins are stored as FileLinks alongside files, so the file link count is compared with
        // both counts added together. When all three counts match, the existing links are kept as
        // they are and nothing is rewritten, whatever their hashes.
        if (installingVersion.Files.Count == files.Count + plugins.Count && installingVersion.PreRequisites.Count == preRequisites.Count && installingVersion.FontsV2.Count == fonts.Count)
        {
            // all files already linked, no need to create the link again.
            return;
        }

        // The version's existing links are removed before the new set is added, so the call
        // replaces the links rather than appending to them. The Any checks skip the removal when a
        // link table is empty.
        if (context.FileLinks.Any())
        {
            context.FileLinks.RemoveRange(installingVersion.Files);
        }

        if (context.PreRequisiteLinks.Any())
        {
            context.PreRequisiteLinks.RemoveRange(installingVersion.PreRequisites);
        }

        if (context.FontLinksV2.Any())
        {
            context.FontLinksV2.RemoveRange(installingVersion.FontsV2);
        }

        var newFilesLinks = files.Select(file => new FileLink
        {
            Name = file.FileName,
            Hash = file.FileHash,
            DestinationPath = file.DestinationPath,
            InstalledVersionId = installingVersion.Id
        });

        var newPluginsLinks = plugins.Select(plugin => new FileLink
        {
            Name = plugin.FileName,
            Hash = plugin.FileHash,
            DestinationPath = plugin.DestinationPath,
            InstalledVersionId = installingVersion.Id
        });

        var newPreRequisitesLinks = preRequisites.Select(preRequisite => new PreRequisiteLink
        {
            Name = preRequisite.FileName,
            Hash = preRequisite.FileHash,
            InstalledVersionId = installingVersion.Id
        });

        // Fonts are flattened to one link per face, and each link carries the FileContextId of its
        // font. Example: two fonts with three faces and one face give four FontLinkV2 rows.
        var newsFontV2sLinks = fonts.SelectMany(f => f.Faces.Select(face => (fileId: f.FileContextId, face))).Select(tuple => new FontLinkV2
        {
            Name = tuple.face.Name,
            FileHash = tuple.face.Hash,
            FileContextId = tuple.fileId,
            Version = tuple.face.Version,
            InstalledVersionId = installingVersion.Id
        });

        // The Select projections above are lazy, so AddRange enumerates them here and creates the
        // entities.
        context.FileLinks.AddRange(newFilesLinks);
        context.FileLinks.AddRange(newPluginsLinks);
        context.PreRequisiteLinks.AddRange(newPreRequisitesLinks);
        context.FontLinksV2.AddRange(newsFontV2sLinks);
        await SaveAsync(context);
    }

    public async Task<IEnumerable<string>> UnlinkLegacyFilesToVersion(string app, string version)
    {
        using var context = UnitOfWork;
        var installingVersion = context.InstalledVersions.Single(installedVersion => installedVersion.Application.Name == app && installedVersion.Version == version);
        // Hashes are captured before the links are marked deleted. The returned sequence is
        // distinct, so a hash used both as a file and as a prerequisite appears once. Font links
        // are left alone here; UnlinkFilesToVersion handles them.
        var filesHashUnlinked = installingVersion.Files.Select(f => f.Hash).ToList();
        var preRequisitesHashUnlinked = installingVersion.PreRequisites.Select(pr => pr.Hash).ToList();
        context.FileLinks.RemoveRange(installingVersion.Files);
        context.PreRequisiteLinks.RemoveRange(installingVersion.PreRequisites);
        await SaveAsync(context);
        return filesHashUnlinked.Concat(preRequisitesHashUnlinked).Distinct();
    }

    public async Task<IEnumerable<(Guid FileContextId, string FileHash)>> UnlinkFilesToVersion(string app, string version)
    {
        using var context = UnitOfWork;
        var installingVersion = context.InstalledVersions.Single(installedVersion => installedVersion.Application.Name == app && installedVersion.Version == version);
        // Only font links are removed. The method returns distinct (FileContextId, FileHash)
        // pairs, so faces that share a file and hash collapse into one entry.
        var fontsHashUnlinked = installingVersion.FontsV2.Select(pr => (pr.FileContextId, pr.FileHash)).ToList();
        context.FontLinksV2.RemoveRange(installingVersion.FontsV2);
        await SaveAsync(context);
        return fontsHashUnlinked.Distinct();
    }

    public async Task UpdateInstalledVersionStatus(Manifest manifest, InstallationStatus newStatus)
    {
        using var context = UnitOfWork;
        // An unknown version is created by AddNewVersion with status Removed and then overwritten
        // with newStatus right away. Date is refreshed in both cases.
        var installedVersion = context.InstalledVersions.Where(installedVersion => installedVersion.Application.Name == manifest.Name && installedVersion.Version == manifest.FullVersionName).SingleOrDefault()
                               ?? AddNewVersion(manifest, context);
        installedVersion.Status = newStatus;
        installedVersion.Date = DateTimeOffset.UtcNow;
        await SaveAsync(context);
    }

    public InstallVersionStatus CanInstallVersion(string app, string version)
    {
        using var context = UnitOfWork;
        // SemVersion.Parse throws on a string it cannot parse, both for the requested version and
        // for the stored minimum versions read below.
        var appVersionParsed = SemVersion.Parse(version, SemVersionStyles.Any);

        // Finds every Staged record whose version lists this app as related with a higher minimum.
        // ToList brings the rows into memory first, because SemVersion parsing and comparison run
        // on the client. Example: a staged app requires this app at minimum 2.1.0, so asking to
        // install 2.0.0 gives DowngradeRejected.
        IEnumerable<StagingRecord> relatedAppsWithHigherVersionRequired = context.StagingRecords
            .Where(stageRecord => stageRecord.Status == StageStatus.Staged)
            .SelectMany(stageRecord => stageRecord.InstalledVersion.RelatedApps, (stageRecord, appStagedVersionRelatedApp) => new { stageRecord, appStagedVersionRelatedApp })
            .Where(h => h.appStagedVersionRelatedApp.Application.Name == app)
            .Select(x => new
            {
                x.stageRecord,
                x.appStagedVersionRelatedApp.MinVersion
            })
            .ToList()
            .Where(records =>
                SemVersion.Parse(records.MinVersion, SemVersionStyles.Any).CompareSortOrderTo(appVersionParsed) > 0 // is minimum version of the record higher than the app one?
            ).Select(x => x.stageRecord);

        if (relatedAppsWithHigherVersionRequired.Any())
        {
            return InstallVersionStatus.DowngradeRejected;
        }

        // Only the first Staged record for the app is read, with no ordering, so this
        // assumes at most one staged record per app.
        SemVersion? higherAppVersionStaged = context.StagingRecords.Where(stageRecord => stageRecord.Status == StageStatus.Staged && stageRecord.Application.Name == app).Select(stageRecord => stageRecord.InstalledVersion.SemanticVersion()).FirstOrDefault();
        // Example with 2.0.0 staged: installing 3.0.0 gives CanInstall, 2.0.0 gives
        // AlreadyInstalled through the equality check, and 1.5.0 gives HigherVersionInstalled.
        // With nothing staged, the result is CanInstall.
        if (higherAppVersionStaged == null || higherAppVersionStaged.CompareSortOrderTo(appVersionParsed) < 0)
        {
            return InstallVersionStatus.CanInstall;
        }

        if (higherAppVersionStaged == appVersionParsed)
        {
            return InstallVersionStatus.AlreadyInstalled;
        }

        return InstallVersionStatus.HigherVersionInstalled;
    }

    public (UninstallStatus status, IList<string>? appsThatDepends) CanUninstallApp(string app)
    {
        using var context = UnitOfWork;

        // Checks run in order: unknown app, nothing beyond Removed, no staged record, then
        // dependents. The first check that matches decides the status. An app whose
        // InstalledVersion collection is empty also gets NoVersionInstalled, because All is true
        // on an empty collection.
        var application = context.Applications.SingleOrDefault(a => a.Name == app);
        if (application == null)
        {
            return (UninstallStatus.AppNotFound, default);
        }

        if (application.InstalledVersion.All(iv => iv.Status == InstallationStatus.Removed))
        {
            return (UninstallStatus.NoVersionInstalled, default);
        }

        // SingleOrDefault throws if the app has more than one Staged record.
        var appStagedVersion = context.StagingRecords.SingleOrDefault(sr => sr.Application.Name == app && sr.Status == StageStatus.Staged);

        if (appStagedVersion == null)
        {
            return (UninstallStatus.NoVersionStaged, default);
        }

        // Dependents are other apps whose Staged version lists this app among its related apps.
        // Their names are returned with ExistsAppsThatDependOn.
        var appsThatDepends = context.StagingRecords.Where(application => application.Application.Name != app && application.Status == StageStatus.Staged)
            .SelectMany(application => application.InstalledVersion.RelatedApps, (application, relatedApp) => new { application, relatedApp })
            .Where(h => h.relatedApp.Application.Name == app)
            .Select(h => h.application).Select(x => x.Application.Name).ToList();

        return appsThatDepends.Any() ? (UninstallStatus.ExistsAppsThatDependOn, appsThatDepends) : (UninstallStatus.CanUninstall, default);
    }

    public ICollection<Manifest> GetManifestWithOutFilesAndChannelForInstalledVersions(string app = null, string versionFilter = null)
    {
        using var context = UnitOfWork;
        // A null or empty app or versionFilter means no filtering on that field, and Removed
        // versions are excluded. The Include calls load the application, properties, shortcuts and
        // related apps with their applications, all of which the projection below reads.
        var installedVersions = context.InstalledVersions.Include(iv => iv.Application)
            .Include(iv => iv.Properties)
            .Include(iv => iv.Shortcuts)
            .Include(iv => iv.RelatedApps).ThenInclude(ra => ra.Application)
            .Where(installedVersion => string.IsNullOrEmpty(app) || installedVersion.Application.Name == app)
            .Where(installedVersion => string.IsNullOrEmpty(versionFilter) || installedVersion.Version == versionFilter)
            .Where(installedVersion => installedVersion.Status != InstallationStatus.Removed);
        // ToList runs the query before the projection, so the mapping to Manifest is done in
        // memory while the context is still open. Files and channel are left unset.
        var manifests = installedVersions.ToList().Select(installedVersion => new Manifest
        {
            Name = installedVersion.Application.Name,
            FullVersionName = installedVersion.Version,
            CommercialVersion = installedVersion.CommercialVersion,
            SalesForceProductVersion = installedVersion.SalesForceProductVersion,
            Type = installedVersion.Type,
            ExecutablePath = installedVersion.Exe,
            Properties = installedVersion.Properties.ToDictionary(item => item.Key, item => item.Value),
            RelatedApps = GenerateRelatedAppsFrom(installedVersion),
            Shortcuts = installedVersion.Shortcuts.Select(s => new Shortcut
            {
                Name = s.Name,
                Description = s.Description,
                Path = s.Path
            }).ToList()
        });

        return manifests.ToList();
    }

    private static IEnumerable<RelatedApp> GenerateRelatedAppsFrom(InstalledVersion installedVersion)
    {
        // ToList builds the related apps now, while the caller's context is still open. SetVersion
        // receives the stored minimum version string.
        return installedVersion.RelatedApps.Select(ra =>
        {
            var x = new RelatedApp { Name = ra.Application.Name };
            x.SetVersion(ra.MinVersion);
            return x;
        }).ToList();
    }

    public async Task LogPreRequisitesExecution(string app, string version, IEnumerable<(string FileHash, PreRequisiteResult Result)> results)
    {
        using var context = UnitOfWork;
        var dbInstalledVersion = context.InstalledVersions.Single(iv => iv.Application.Name == app && iv.Version == version);
        // Earlier logs for this version are marked for deletion first, so each call replaces the
        // log with the given results. Single throws if the version does not exist.
        RemovePreRequisitesExecutionLog(app, version, context);

        var logs = results.Select(r => new PreRequisiteLog
        {
            FileHash = r.FileHash,
            InstalledVersionId = dbInstalledVersion.Id,
            Date = DateTimeOffset.UtcNow,
            Result = r.Result
        });
        await context.PreRequisiteLogs.AddRangeAsync(logs);
        await SaveAsync(context);
    }

    public async Task RemovePreRequisitesExecutionLog(string app, string version)
    {
        using var context = UnitOfWork;
        // The helper only marks the logs for deletion; this save commits it.
        RemovePreRequisitesExecutionLog(app, version, context);
        await SaveAsync(context);
    }

    public async Task RemoveApp(string app, string version)
    {
        using var context = UnitOfWork;
        var appRecord = context.Applications.Single(a => a.Name == app);
        // Single throws if the app or the version is missing.
        var installedVersion = appRecord.InstalledVersion.Single(iv => iv.Version == version);

        var versionShortcuts = installedVersion.Shortcuts.ToList();
        var versionResources = installedVersion.Resources.ToList();
        // Resources are captured before their links are removed, so that after saving, any
        // resource no longer linked by another version can be deleted.
        var resources = versionResources.Select(r => r.Resource).ToList();
        var versionProperties = installedVersion.Properties.ToList();
        // Staging records, shortcuts, resource links and properties are removed together with the
        // version in a single save.
        var versionStagingRecords = context.StagingRecords.Where(sr => sr.InstalledVersionId == installedVersion.Id).ToList();
        context.StagingRecords.RemoveRange(versionStagingRecords);
        context.Shortcuts.RemoveRange(versionShortcuts);
        context.ResourceLinks.RemoveRange(versionResources);
        context.Properties.RemoveRange(versionProperties);
        context.InstalledVersions.Remove(installedVersion);
        // This first save is needed because the orphan check reads ResourceLinks from the
        // database. Without it, the deleted links would still be counted.
        await SaveAsync(context);

        //No installed version? let's remove app entry too
        if (!appRecord.InstalledVersion.Any())
        {
            context.Applications.Remove(appRecord);
        }

        // Resources still linked by another version are kept.
        CheckIfResourcesAreOrphanAndRemove(context, resources);
        await SaveAsync(context);
    }

    public Dictionary<string, IEnumerable<string>> GetInstalledVersions()
    {
        using var context = UnitOfWork;
        // Only versions with status InstalledV2 are listed, keyed by application name, and
        // applications with none are left out. Example: app A with 1.0 InstalledV2 and 2.0 Removed
        // maps to A → [1.0].
        var allInstalledVersion = context.Applications.Select(a => new
        {
            name = a.Name,
            installedVersions = a.InstalledVersion.Where(iv => iv.Status == InstallationStatus.InstalledV2).Select(iv => iv.Version)
        }).Where(aiv => aiv.installedVersions.Any()).ToList();
        return allInstalledVersion.ToDictionary(aiv => aiv.name, aiv => aiv.installedVersions);
    }

    public ICollection<string> GetExecutablePathsForWindowsServices(string app)
    {
        using var context = UnitOfWork;
        // Matches every version of the app whose Type contains "WindowsService" as a substring,
        // whatever its status, and returns each executable path once.
        var exes = context.Applications
            .Where(application => application.Name == app)
            .SelectMany(application => application.InstalledVersion, (application, iv) => new { application, iv })
            .Where(x => x.iv.Type.Contains("WindowsService"))
            .Select(x => x.iv.Exe).Distinct().ToList();
        return exes;
    }

    public ICollection<string> GetPreRequisitesWaitingForReboot(IEnumerable<string> preRequitesFilesHash)
    {
        // The reboot time is read before the context is opened.
        var lastSystemReboot = _systemDetailsManager.LastReboot();

        using var context = UnitOfWork;
        // The hash list is an in-memory sequence, so the join runs on the client against all rows
        // of PreRequisiteLogs. A hash is reported when any of its logs says RequiresReboot and was
        // written after the last reboot, so a reboot since the log clears it. Distinct collapses
        // hashes that have several such logs.
        var preRequisitesWaitingForReboot = (from fileHash in preRequitesFilesHash
            join preRequisiteLog in context.PreRequisiteLogs on fileHash equals preRequisiteLog.FileHash
            where preRequisiteLog.Result == PreRequisiteResult.RequiresReboot
                  && preRequisiteLog.Date.Ticks > lastSystemReboot.Ticks
            select fileHash).Distinct().ToList();

        return preRequisitesWaitingForReboot;
    }

    public IReadOnlyCollection<Manifest> GetVersionsToPrune(string app)
    {
        using var context = UnitOfWork;

        // With no staged record, SingleOrDefault yields the id type's default value; with more
        // than one, it throws.
        var stagedVersionId = context.StagingRecords
            .Where(stagedApp => stagedApp.Application.Name == app && stagedApp.Status == StageStatus.Staged)
            .Select(stagedApp => stagedApp.InstalledVersion.Id)
            .SingleOrDefault();

        // SingleOrDefault materializes the application, so the rest is LINQ to Objects over its
        // versions, and an unknown app gives an empty array. Versions that are installing or
        // pending restart are never returned. Example: versions 1.0, 2.0, 3.0 and 4.0 with 4.0
        // staged sort to 3.0, 2.0, 1.0, become 2.0, 1.0 after Skip, and are returned as 1.0 then
        // 2.0.
        var installedVersions = context.Applications
            .SingleOrDefault(application => application.Name == app)?.InstalledVersion
            .Where(installedVersion => installedVersion.Id != stagedVersionId && installedVersion.IsInstalling() == false && installedVersion.IsPendingRestart() == false)
            .OrderByDescending(item => SemVersion.Parse(item.Version, SemVersionStyles.Any), SemVersion.SortOrderComparer)
            .Skip(1) // We always want to keep the staged version and the one higher(to maintain the same version if necessary).
            .Reverse() // If we need to prune versions, let's do it from the oldest to the new one. In that way when user install a newer one, we are sure that we wouldn't revalidate an older one.
            .Select(item => new Manifest
            {
                Name = item.Application.Name,
                FullVersionName = item.Version,
                CommercialVersion = item.CommercialVersion,
                SalesForceProductVersion = item.SalesForceProductVersion,
                Type = item.Type,
                ExecutablePath = item.Exe,
                ExecutableArgs = item.ExeArgs,
                RelatedApps = GenerateRelatedAppsFrom(item)
            }) ?? Array.Empty<Manifest>();

        return installedVersions.ToList();
    }

    /// <summary>
    /// Reuses the Application with the same name or adds a new one. The new version starts as
    /// Removed, with properties, shortcuts and resources copied from the manifest. Nothing is saved
    /// here; the caller's SaveAsync writes it all.
    /// </summary>
    private static InstalledVersion AddNewVersion(Manifest manifest, IDbContext context)
    {
        var application = context.Applications.SingleOrDefault(application => application.Name == manifest.Name);
        if (application == null)
        {
            application = new Domain.Application
            {
                Name = manifest.Name
            };
            context.Applications.Add(application);
        }

        var installedVersion = new InstalledVersion
        {
            Status = InstallationStatus.Removed,
            Date = DateTimeOffset.UtcNow,
            Application = application,
            Version = manifest.FullVersionName,
            CommercialVersion = manifest.CommercialVersion,
            SalesForceProductVersion = manifest.SalesForceProductVersion,
            Properties = manifest.Properties.Select(p => new Property
            {
                Key = p.Key,
                Value = p.Value
            }).ToList(),
            Exe = manifest.ExecutablePath,
            ExeArgs = manifest.ExecutableArgs,
            Type = manifest.Type,
            Shortcuts = manifest.Shortcuts.Select(s => new Domain.Shortcut
            {
                Name = s.Name,
                Description = s.Description,
                Path = s.Path
            }).ToList()
        };

        context.InstalledVersions.Add(installedVersion);

        AddResourcesToVersion(manifest.Resources.ToList(), installedVersion, context);

        return installedVersion;
    }

    private static void AddResourcesToVersion(ICollection<ResourceFile> resources, InstalledVersion installedVersion, IDbContext context)
    {
        // An empty resource list leaves installedVersion.Resources unchanged.
        if (!resources.Any())
        {
            return;
        }

        // Only resources whose hash is not already stored are created, and duplicate hashes in the
        // manifest share one new entity, the first kept by DistinctBy. The Any subquery runs once
        // per manifest resource.
        var newResources = resources.Where(mr => !context.Resources.Any(r => r.Hash == mr.Hash)).Select(nr =>
            new Resource
            {
                Hash = nr.Hash,
                Content = nr.Content
            }).DistinctBy(r => r.Hash).ToList();

        context.Resources.AddRange(newResources);

        // Every manifest entry gets its own link. A link to an already stored resource carries
        // only ResourceHash, with Resource null, while a link to a new resource points at the new
        // entity. Example: entry A with stored hash h1, plus entries B and C with new hash h2,
        // give one new Resource and three links, with B and C sharing it.
        var resourceLinks = resources.Select(nr => new ResourceLink
        {
            Name = nr.Name,
            ResourceHash = nr.Hash,
            Resource = newResources.FirstOrDefault(r => r.Hash == nr.Hash)
        });

        installedVersion.Resources = resourceLinks.ToList();
    }

    private static void CheckIfResourcesAreOrphanAndRemove(IDbContext context, IEnumerable<Resource> resourcesUnlinked)
    {
        // Joins the given resources to stored ones by hash, then group-joins ResourceLinks by hash
        // and keeps the stored resources with no link left. Both joins start from an in-memory
        // list, so they run on the client over the rows already saved.
        var resourcesToDelete = resourcesUnlinked.Join(context.Resources, resourceUnlinked => resourceUnlinked.Hash, resource => resource.Hash, (resourceUnlinked, resource) => new { resourceUnlinked, resource }).GroupJoin(context.ResourceLinks, b => b.resource.Hash, resourceLink => resourceLink.ResourceHash, (b, resourcesLinkJoinResult) => new { b, resourcesLinkJoinResult })
            .Where(b => !b.resourcesLinkJoinResult.Any()).Select(b => b.b.resource).ToList();

        context.Resources.RemoveRange(resourcesToDelete);
    }

    private static void RemovePreRequisitesExecutionLog(string app, string version, IDbContext context)
    {
        // A version's logs are found through the join on InstalledVersionId, filtered by app name
        // and version. They are only marked for removal; the caller saves.
        var logs = context.InstalledVersions
            .Join(context.PreRequisiteLogs, iv => iv.Id, log => log.InstalledVersionId, (iv, log) => new { iv, log })
            .Where(h => h.iv.Application.Name == app && h.iv.Version == version)
            .Select(h => h.log)
            .ToList();

        context.PreRequisiteLogs.RemoveRange(logs);
    }
}
