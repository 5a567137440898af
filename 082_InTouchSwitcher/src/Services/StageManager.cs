/*
 * Runs staging for an app version: it checks that the version is installed, loads its manifest,
 * then drives a staging state machine to completion. Stage and RollBack share these steps and
 * differ only in their result enum, in RollBack refusing a blank version, and in Stage logging and
 * publishing a SystemUpdated event on success. Exceptions from the status query or the manifest
 * load are not caught here. Only those from the state machine and the publish are turned into
 * failure results.
 */
using Velnonor.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.IPC;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Logging;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Workflows;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.StateMachine;
using IStateMachineFactory = InTouch.Workflows.StateMachine.IStateMachineFactory;
using ILogger = Velnonor.Logging.ILogger;
using InstallationStatus = InTouch.Domain.InstallationStatus;

namespace InTouch.Switcher.Services;

public class StageManager : IStageManager
{
    private readonly IStateMachineFactory _stateMachineFactory;
    private readonly global::MediatR.IMediator _mediatR;
    private readonly ILogger _logger;
    private readonly IMessagePublisher _reporter;

    public StageManager(IStateMachineFactory stateMachineFactory, global::MediatR.IMediator mediatR, ILogger logger, IMessagePublisherFactory messagePublisherFactory)
    {
        _stateMachineFactory = stateMachineFactory;
        _mediatR = mediatR;
        _logger = logger;
        // The publisher is fetched once at construction for the broadcast host and reused for
        // every event.
        _reporter = messagePublisherFactory.GetOrCreateMessagePublisher(Broadcast.HostName);
    }

    public async Task<StageResult> Stage(string app, string version, string channel, Guid operationGuid, CancellationTokenSource cancellationTokenSource)
    {
        // Any status other than Installed stops here, before a manifest is fetched.
        var status = await _mediatR.Send(new InstallationStatusQuery(app, version), cancellationTokenSource.Token);

        if (status != InstallationStatus.Installed)
        {
            return StageResult.ApplicationIsNotInstalled;
        }

        var manifest = await LoadManifest(app, version, channel, cancellationTokenSource.Token);

        if (manifest == null)
        {
            return StageResult.FailedToLoadManifest;
        }

        try
        {
            var result = await StageVersion(manifest, operationGuid, cancellationTokenSource);

            if (!result.IsSuccess)
            {
                return StageResult.FailedToStage;
            }

            LogFormatters.LogBootstrap(_logger, $"System updated to version {version}");

            var @event = new SystemUpdated(version);
            // The event goes out only after a successful run, and a publish error lands in the
            // catch, so a staging run that succeeded can still report FailedToStage.
            await _reporter.PublishAsync(@event);

            return StageResult.Success;
        }
        catch (Exception ex)
        {
            LogFormatters.LogServiceError(_logger, $"Unexpected error while trying to stage {app} {version}", "StateManager", ex);
            return StageResult.FailedToStage;
        }
    }

    public async Task<RollbackResult> RollBack(string app, string version, string channel, Guid operationGuid, CancellationTokenSource cancellationTokenSource)
    {
        // A null, empty or whitespace previous version returns before any query is sent.
        if (string.IsNullOrWhiteSpace(version))
        {
            return RollbackResult.NoVersionToRollBack;
        }

        var status = await _mediatR.Send(new InstallationStatusQuery(app, version), cancellationTokenSource.Token);

        if (status != InstallationStatus.Installed)
        {
            return RollbackResult.ApplicationIsNotInstalled;
        }

        var manifest = await LoadManifest(app, version, channel, cancellationTokenSource.Token);

        if (manifest == null)
        {
            return RollbackResult.FailedToLoadManifest;
        }

        try
        {
            var result = await StageVersion(manifest, operationGuid, cancellationTokenSource);

            // RollBack reports success only when the previous version's staging run succeeds, and
            // it publishes no event.
            return result.IsSuccess
                ? RollbackResult.RolledBackWithSuccess
                : RollbackResult.FailedToRollBack;
        }
        catch (Exception ex)
        {
            LogFormatters.LogServiceError(_logger, $"Unexpected error while trying to rollback {app}", "StateManager", ex);
            return RollbackResult.FailedToRollBack;
        }
    }

    private async Task<Manifest> LoadManifest(string app, string version, string channel, CancellationToken cancellationToken)
    {
        // Both callers treat a null result as a failed manifest load.
        var result = await _mediatR.Send(new GetManifestQuery(app, version, channel, string.Empty), cancellationToken);
        return result;
    }

    private async Task<StateMachineExecutionResult<StageStatus>> StageVersion(Manifest manifest, Guid operationGuid, CancellationTokenSource cancellationTokenSource)
    {
        // The caller's token source travels inside the payload, and the token from that same
        // source also bounds the state machine's progress below.
        var payload = new WorkflowPayload(manifest, OperationContext.UserInterface, operationGuid, cancellationTokenSource, true);

        // Each call builds a new machine starting at Initializing, so a rollback does not reuse
        // the failed stage run's machine.
        var stageMachine = _stateMachineFactory.CreateStagingMachine(payload, StageStatus.Initializing, true);

        var result = await stageMachine.ProgressUntilCompletion(cancellationTokenSource.Token);
        return result;
    }
}
