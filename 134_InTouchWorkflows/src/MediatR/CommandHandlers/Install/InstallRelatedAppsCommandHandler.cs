/*
 * Installs, repairs or attaches to the related apps named in a manifest, waits for all of them,
 * then checks their outcome before recording the relation between the manifest and its related
 * apps. Each related app is first validated through a query. The result decides whether a new
 * install or repair is started through the running-operations manager, an existing install is
 * joined, a warning is logged, or an exception is thrown. Launches happen one app at a time, but
 * waiting happens once for all collected operations. A failed collected operation, or a negative
 * staged check, throws instead of relating the apps.
 */
using System.Data;
using Velnonor.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Commands;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Workflows.Exceptions;
using InTouch.Workflows.MediatR.Commands;
using static InTouch.Workflows.MediatR.Commands.Repair;
using InTouch.Workflows.MediatR.Queries;
using InTouch.Workflows.Services.OperationManager;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class InstallRelatedAppsCommandHandler : TestableAsyncRequestHandler<InstallRelatedApps>
{
    private readonly IManageRunningOperations _operationsManager;
    private readonly IMediator _mediatR;
    private readonly ILogger _logger;

    protected override async Task Handle(InstallRelatedApps payload, CancellationToken cancellationToken) 
    {
        // A manifest with no related apps returns here without sending RelateAppsCommand.
        if (!payload.Manifest.RelatedApps.Any()) { return; }

        await InstallRelatedApps(payload, cancellationToken);
    }

    public InstallRelatedAppsCommandHandler(
        IManageRunningOperations operationsManager,
        IMediator mediatR,
        ILogger logger)
    {
        _operationsManager = operationsManager;
        _mediatR = mediatR;
        _logger = logger;
    }

    private async Task InstallRelatedApps(
        InstallRelatedApps payload,
        CancellationToken cancellationToken)
    {
        // In repair context with related-app repair turned off, nothing is installed and no
        // relation command is sent.
        if (payload.Payload.Context == DTO.OperationContext.Repair && !payload.Payload.RepairRelatedApps) { return; }

        var relatedAppsInstalls = new List<OperationDescriptor>();
        foreach (var app in payload.Manifest.RelatedApps) 
        {
            // An exception thrown while validating one app ends this loop, so later apps are not
            // launched and operations already started are not awaited here.
            await RunOrAttachRelatedAppInstall(payload, cancellationToken, app.Name, app.FullVersionName(), relatedAppsInstalls);
        }

        try {
            // Task.WhenAll waits for every task even when some of them fault, so afterwards all
            // collected tasks are finished; the aggregated error is only logged because each
            // task's state is judged in the assessment step.
            await Task.WhenAll(relatedAppsInstalls.Select(install => install.RunningTask).ToArray());
        } catch(Exception ex) {
            _logger.LogServiceWarn($"Unexpected error while waiting for related apps to finish installation for operation {payload.Payload.Id}", nameof(InstallRelatedApps), ex);
        }

        await AssessRelatedAppsStatuses(payload, cancellationToken, relatedAppsInstalls);
    }
    private async Task RunOrAttachRelatedAppInstall(
        InstallRelatedApps command,
        CancellationToken cancellationToken,
        string app,
        string minVersion,
        ICollection<OperationDescriptor> relatedAppsInstalls)
    {
        var (result, manifest) = await _mediatR.Send(new ValidateRelatedAppInstallQuery(
            app, 
            minVersion, 
            command.Manifest.Channel,
            command.Payload.Context,
            command.Payload.Cache,
            command.Payload.CheckLatestRelated), cancellationToken);

        switch (result) 
        {
            case ValidateInstallResult.AlreadyInstalled:
                // Outside repair context an already installed app needs no work and adds no
                // descriptor.
                if (command.Payload.Context == DTO.OperationContext.Repair)
                {
                    // The repair command carries the app, its minimum version and the parent's
                    // channel, together with the parent's operation id, cache and cancellation.
                    var repairCommand = new Command(app, minVersion, command.Manifest.Channel, command.Payload.Id, command.Payload.Cache, true, command.Payload.Cancellation);
                    _logger.LogService($"{command.Manifest.Name} {command.Manifest.FullVersionName} launching repair installation for related application {app}", nameof(InstallRelatedApps));
                    var installDescriptor = await _operationsManager.RunOperation(repairCommand);

                    relatedAppsInstalls.Add(installDescriptor);
                }
                break;
            // Both results log the same warning and let the parent continue without this app.
            case ValidateInstallResult.HigherVersionAlreadyInstalled:
            case ValidateInstallResult.VersionDowngradeRejected:
                _logger.LogServiceWarn("An higher version for " + app + " is already installed, rejecting downgrade", nameof(InstallRelatedApps));
                break;
            case ValidateInstallResult.CanProceedWithInstallation:
                // The install inherits the parent's context, id, prerequisite-skip flag, cache,
                // cancellation and latest-related check, and uses the manifest returned by
                // validation instead of the bare name and version.
                var installCommand = new InstallCommand(
                    manifest, 
                    command.Payload.Context, 
                    command.Payload.Id, 
                    command.Payload.SkipPrerequisitesExecution,
                    command.Payload.Cache,
                    command.Payload.Cancellation,
                    command.Payload.CheckLatestRelated,
                    false);
                _logger.LogService($"{command.Manifest.Name} {command.Manifest.FullVersionName} launching installation for related application {app}", nameof(InstallRelatedApps));
                var operationDescriptor = await _operationsManager.RunOperation(installCommand);
                
                relatedAppsInstalls.Add(operationDescriptor);
                break;
            case ValidateInstallResult.AppNameInvalid:
                throw new ArgumentException("Related Name name is invalid " + app);
            case ValidateInstallResult.VersionInvalid:
                throw new ArgumentException("No version found for related app " + app);
            case ValidateInstallResult.ChannelInvalid:
                throw new ArgumentException("Invalid channel " + command.Payload.Manifest.Channel);
            case ValidateInstallResult.Staging:
                throw new EvaluateException("Related application " + app +" is already installed and is being staged in another context");
            case ValidateInstallResult.Installing:
                _logger.LogService($"{command.Manifest.Name} {command.Manifest.FullVersionName} attaching to installation for related application {app}", nameof(InstallRelatedApps));
                // Attaching reuses the descriptor of the install already running for this app, so
                // its task is awaited alongside the new ones.
                var descriptor = _operationsManager.GetOperationDescriptorFor(app);
                relatedAppsInstalls.Add(descriptor);
                break;
            case ValidateInstallResult.ManifestNotFound:
                throw new EvaluateException("Failed loading " + app + " manifest");
            case ValidateInstallResult.RestartRequired:
                throw new EvaluateException("Application " + app + " requires restart in order to complete installation");
            case ValidateInstallResult.OnGoingOperation:
                throw new EvaluateException("Another operation for the Related application " + app + " is already running");
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    private async Task AssessRelatedAppsStatuses(
        InstallRelatedApps payload, 
        CancellationToken cancellationToken,
        IReadOnlyCollection<OperationDescriptor> relatedAppsInstalls)
    {
        // With nothing collected, for example when every related app was already installed outside
        // repair context, the apps are related directly with no status check.
        if (!relatedAppsInstalls.Any()) 
        {
            await _mediatR.Send(new RelateAppsCommand(payload.Manifest), cancellationToken);
            return;
        }

        // The order of the tests matters: Result is read only after the task is known to be
        // complete, not cancelled and not faulted, so reading it cannot throw. An app counts as
        // failed on any non-zero exit code.
        var failedApps = (
            from installTask 
            in relatedAppsInstalls
            where !installTask.RunningTask.IsCompleted || installTask.RunningTask.IsCanceled || installTask.RunningTask.IsFaulted || installTask.RunningTask.Result.ExitCode != 0
            select installTask.Command.Payload.Manifest.Name
        ).ToList();

        if (failedApps.Any()) {
            throw new RelatedAppsInstallationFailedException(failedApps);
        }

        var appsToAssess = relatedAppsInstalls.Select(install => (install.Command.Payload.Manifest.Name, install.Command.Payload.Manifest.FullVersionName));

        // The relation is recorded only when the query reports every collected app, identified by
        // name and full version, as installed and staged.
        var assessIfAppsAreAlreadyInstalledAndStaged = await _mediatR.Send(new AssessAppsAreStagedQuery(appsToAssess), cancellationToken);

        if (!assessIfAppsAreAlreadyInstalledAndStaged)
        {
            throw new InvalidOperationException($"Failed to install related apps for '{payload.Manifest.Name}' on version '{payload.Manifest.FullVersionName}'");
        }

        await _mediatR.Send(new RelateAppsCommand(payload.Manifest), cancellationToken);
    }
}
