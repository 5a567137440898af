/*
 * Runs the automatic update routine: it reads the staged applications, orders them so each app
 * comes after the apps it relates to, looks up the latest licensed version of each in the catalog,
 * and launches an install operation for every app whose staged version differs. An InTouch update
 * is exclusive: it runs alone, and only when no operation of any kind is running. The operations
 * manager both gates the routine and launches the installs, and the launched operations are
 * awaited together. Failures are logged per faulted operation, or else as one unexpected error; an
 * exception raised once the handler's token is cancelled is not caught.
 */
using Velnonor.Logging;

using MediatR;

using Flow.Reactive;

using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.StateMachine.Generated;

using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;

namespace InTouch.Workflows.MediatR.CommandHandlers.AutoUpdates;

/// <summary>
/// Handles the UpdatingStates.UpdateApplications request, using the mediator for staging and
/// manifest queries and the flow for the catalog.
/// </summary>
public class UpdateApplicationsCommandHandler(IMediator mediator, IManageRunningOperations operationsManager, ILogger logger, IFlow flow) : 
    TestableAsyncRequestHandler<UpdatingStates.UpdateApplications>
{
    private readonly IMediator _mediator = mediator;
    private readonly IManageRunningOperations _operationsManager = operationsManager;
    private readonly ILogger _logger = logger;
    private readonly IFlow _flow = flow;

    protected override async Task Handle(UpdatingStates.UpdateApplications command, CancellationToken cancellationToken)
    {
        // Declared outside the try so the catch can see which operations were launched; it stays
        // empty if the failure happens before LaunchUpdates returns, which sends the catch to the
        // unexpected-error branch.
        List<OperationDescriptor> updateOperations = new ();
        
        try
        {
            // Only operations for InTouch itself block the routine here; the stricter check for
            // any running operation applies later, and only when InTouch has an update.
            if (_operationsManager.AnyOperationRunningFor(InTouchService.ShortName))
            {
                _logger.LogBootstrap("Auto Updates routine will be skipped because there's an operation running for InTouch");
                return;
            }
            
            var updateOrderedApplications = await GetAppsToUpdate(cancellationToken);

            if (!updateOrderedApplications.Any())
            {
                _logger.LogBootstrap("Auto Updates routine will terminate because no applications installed were found");
                return;
            }

            // Returns one entry per staged app that has a license on its channel in the catalog,
            // carrying the version picked by LatestVersion.
            var catalogApps = await GetAppsLatestVersions(updateOrderedApplications);
                
            if (catalogApps is null || !catalogApps.Any())
            {
                _logger.LogBootstrap("Auto Updates routine will terminate because no updates were found for the applications");
                return;                
            }

            // The join matches on both app and channel, and any version difference counts, not
            // only a higher one: staged (AppX, stable, 1.2) with catalog (AppX, 1.3, stable)
            // yields (AppX, 1.3, stable), while catalog 1.2 yields nothing. Join keeps the outer
            // order, so the dependency order survives.
            var availableUpdates = (from update in updateOrderedApplications
                                    join lastVersion in catalogApps
                                    on new { App = update.App, Channel = update.Channel}
                                    equals new { App = lastVersion.Name, Channel = lastVersion.Channel }
                                    where update.Version != lastVersion.FullVersion
                                    select (update.App, lastVersion.FullVersion, update.Channel)).ToList();
            
            var updateForInTouch = availableUpdates.Where(tuple => tuple.App.Equals(InTouchService.ShortName, StringComparison.InvariantCultureIgnoreCase)).ToList();
            
            if (updateForInTouch.Any())
            {
                // Once an InTouch update is pending, the wait is for every operation, not just
                // InTouch ones.
                if (_operationsManager.AnyOperationRunning())
                {
                    _logger.LogBootstrap("Auto Updates routine will be skipped because InTouch update should be executed while no operations are running");
                    return;
                }
                
                // Used only to name the skipped apps in the log message.
                var updatesSuppressed = availableUpdates.ToList()
                                                        .Where(tuple => !tuple.App.Equals(InTouchService.ShortName, StringComparison.InvariantCultureIgnoreCase))
                                                        .Select(tuple => tuple.App).ToList();
                
                string suppressUpdateDebugInfo = (updatesSuppressed.Any()) ? $", updates for {string.Join(", ", updatesSuppressed)} will be skipped" : string.Empty; 
                
                _logger.LogBootstrap($"Only InTouch update will be executed on this turn{suppressUpdateDebugInfo}");
            }
                
            // With an InTouch update pending, only that update is launched and the others wait for
            // a later run.
            updateOperations = LaunchUpdates(updateForInTouch.Any() ? updateForInTouch : availableUpdates, command.Payload.Cache, cancellationToken);
            
            // WhenAll faults if any operation faults, which lands in the catch; cancelling the
            // token stops only this wait, because each operation has its own unlinked source
            // created in LaunchUpdates.
            await Task.WhenAll(updateOperations.Select(task => task.RunningTask)).WaitAsync(cancellationToken);     
        }
        catch (Exception e) when (!cancellationToken.IsCancellationRequested)
        {
            // Only operations whose task faulted are reported; if none did, the exception came
            // from elsewhere in the routine.
            var troubleUpdates = updateOperations.Where(update => update.RunningTask.IsFaulted).ToList();

            if (troubleUpdates.Any())
            {  
                foreach (var update in troubleUpdates)
                {
                    _logger.LogServiceWarn($"{update.Command.Payload.Manifest.Name} auto update to {update.Command.Payload.Manifest.FullVersionName} failed", nameof(UpdatingStates.UpdateApplications), update.RunningTask.Exception!);
                }
            }
            else 
            {
                _logger.LogServiceError("Unexpected error on auto updates routine", nameof(UpdatingStates.UpdateApplications), e);     
            }
            
        }
    }

    private async Task<IReadOnlyCollection<StagingResume>> GetAppsToUpdate(CancellationToken cancellationToken)
    {
        // Every staged app is passed to the dependency ordering, which drops apps whose related
        // apps are missing or circular.
        var stagedApplications = await _mediator.Send(new StagedAppsListQuery(""), cancellationToken);

        var updateOrderedApplications = CreateDependencyUpdateGraphFor(stagedApplications.ToList());

        var appsIdentifiers = string.Join(" ", updateOrderedApplications.Select(app => $"({app.App}:{app.Channel}:{app.Version})"));

        _logger.LogService($"Admissible Applications to check updates => {appsIdentifiers}", nameof(UpdatingStates.UpdateApplications));

        return updateOrderedApplications;
    }

    private async Task<IReadOnlyCollection<AppInfo>> GetAppsLatestVersions(IEnumerable<StagingResume> updateOrderedApplications)
    {
        // Waits for the first CatalogRequest the flow emits. The next statement casts Catalog to
        // List<StoreInfoDTO>, so any other runtime type throws. It then sets each license's Index
        // to its position in its app's full LicenseInfoPerChannel list, so LatestVersion compares
        // positions across the channel-filtered subsets.
        var catalog = await _flow.Query<CatalogRequest>()
            .ObserveOn(Scheduler.Default)
            .Select(request => request)
            .Take(1).ToTask();

        ((List<StoreInfoDTO>)catalog.Catalog).ForEach(app => app.LicenseInfoPerChannel
            .Select((item, index) => new {item, index})
            .ToList()
            .ForEach(t => t.item.Index = t.index));
        
        // An app drops out if it is missing from the catalog, has no license on its staged
        // channel, or LatestVersion yields no BuildVersion.
        return (from orderApp in updateOrderedApplications
                join appLicenses in catalog.Catalog
                on orderApp.App equals appLicenses.App
                select new { orderApp, channelLicenses = appLicenses.LicenseInfoPerChannel.Where(l=> l.Channel == orderApp.Channel).ToList() }
                into a
                where a.channelLicenses.Any()
                select new 
                { 
                    a.orderApp,
                    a.channelLicenses,
                    latestVersion = LatestVersion(a.orderApp, a.channelLicenses)?.BuildVersion
                }
                into a
                where a.latestVersion != null
                select new AppInfo(a.orderApp.App, a.latestVersion, a.orderApp.Channel)).ToList();
    }

    /// <summary>
    /// Picks the license whose BuildVersion becomes the update target for one app and channel,
    /// relying on each license's Index as set in GetAppsLatestVersions.
    /// </summary>
    private static LicenseInfo? LatestVersion(StagingResume staged, IReadOnlyCollection<LicenseInfo> channelLicenses)
    {
        // True when the staged product version has an Active or Expired license on this channel.
        bool prefersActiveLicenseVersion = channelLicenses.Any(l => l.SalesForceProductVersion == staged.SalesForceProductVersion &&
                                                                     (l.Status == LicenseStatus.Active || l.Status == LicenseStatus.Expired));
        
        // The first Active or Expired license in list order, whatever its product version.
        var maxActive = channelLicenses.FirstOrDefault(l=> l.Status == LicenseStatus.Active || l.Status == LicenseStatus.Expired);
        
        if (prefersActiveLicenseVersion)
        {
            return maxActive;
        }
        
        // The first license for the staged product version, whatever its status.
        var maxLicenseIndex = channelLicenses.FirstOrDefault(l=>l.SalesForceProductVersion == staged.SalesForceProductVersion);

        // This returns the one that comes first in the full list. For example, an Active license
        // at Index 2 and a matching license at Index 5 give the Index 2 license. The lifted
        // comparison is false when either side is null, so maxLicenseIndex is returned then.
        return maxActive?.Index <= maxLicenseIndex?.Index ? maxActive : maxLicenseIndex;
    }
    
    private static IReadOnlyCollection<StagingResume> CreateDependencyUpdateGraphFor(ICollection<StagingResume> stagedApplications)
    {
        // Keeps apps with no related apps, or whose related apps are all staged. For A related to
        // C, with C not staged, A is dropped here.
        var appsWithInstalledRelatedApps = stagedApplications.Where(app => !app.RelatedApps.Any() 
                                                                           || app.RelatedApps.All(relatedApp => stagedApplications.Any(a => a.App == relatedApp)))
                                                             .ToList();

        // Starts the passes with an empty exclusions list, which ends up holding the ordered
        // result.
        return CreateDependencyGraphWith(appsWithInstalledRelatedApps, new List<StagingResume>()).ToList();
    }

    /// <summary>
    /// Each pass moves every app whose related apps are all already in exclusions to the end of
    /// exclusions. For A related to B and B with none, pass one adds B and pass two adds A, giving
    /// B, A. Apps with circular relations, or related to an app not in the list, are never added;
    /// when a pass adds nothing they are left out and the passes end.
    /// </summary>
    private static IEnumerable<StagingResume> CreateDependencyGraphWith(ICollection<StagingResume> stagedApplications, ICollection<StagingResume> exclusions)
    {
        // No apps left means every admitted app has been ordered.
        if (!stagedApplications.Any()) { return exclusions; }
        
        // An app is ready when every one of its related apps is already in exclusions.
        var readyApps = stagedApplications
            .Select(record => new { record, purgedRelatedApps = record.RelatedApps.Where(relatedApp => exclusions.All(exclusion => exclusion.App != relatedApp)) })
            .Where(a => !a.purgedRelatedApps.Any()).Select(a => a.record)
            .ToList();

        if (!readyApps.Any()) { return exclusions; }

        foreach (var record in readyApps)
        {
            exclusions.Add(record);
        }
        
        // Except drops the apps just added, and the recursion gets a copy of exclusions to append
        // to.
        return CreateDependencyGraphWith(stagedApplications.Except(exclusions).ToList(), exclusions.ToList());
    }

    private List<OperationDescriptor> LaunchUpdates(IReadOnlyCollection<(string App, string FullVersion, string Channel)> updates, string cachePath, CancellationToken cancellationToken)
    {
        bool hasUpdates = updates.Any();
        // Each update is logged as (app:channel:version), or "Nothing to update" when the list is
        // empty.
        var appsIdentifiers = hasUpdates ? string.Join(" ", updates.Select(update => $"({update.App}:{update.Channel}:{update.FullVersion})")) : "Nothing to update";

        _logger.LogService($"Available updates => {appsIdentifiers}", nameof(UpdatingStates.UpdateApplications));

        List<OperationDescriptor> operations = new();

        if (!hasUpdates)
        {
            return operations;
        }
        
        foreach (var (appName, version, channel) in updates)
        {
            // Blocks on the manifest query, so updates launch one at a time in dependency order; a
            // failure surfaces through Result as an AggregateException.
            var manifest = _mediator.Send(new GetManifestQuery(appName, version, channel, cachePath), cancellationToken).Result;
    
            var operationId = Guid.NewGuid();
            // Each operation gets its own cancellation source, separate from the handler's token.
            var operationCancellationSource = new CancellationTokenSource();
            
            var command = new InstallCommand(manifest, OperationContext.AutoUpdate, operationId, operationCancellationSource, true);
            
            // Blocks until the operations manager returns the descriptor, whose RunningTask is
            // awaited later in Handle.
            var operationDescriptor = _operationsManager.RunOperation(command).Result;
            
            operations.Add(operationDescriptor);
        }

        return operations;
    }
}
