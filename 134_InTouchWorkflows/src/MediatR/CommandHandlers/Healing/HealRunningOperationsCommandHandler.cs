/*
 * Recovers install and staging operations left marked as running by forcing each one into its
 * failure state. One healing id is generated per request and shared by both passes, which handle
 * installations first and stagings second. Each pass reads running records from the healing
 * repository and drops the service's own records when the service has just been upgraded. It then
 * builds a minimal payload per record, drives a freshly created state machine through a forced
 * fail transition, and publishes an OperationFailedEvent with the resulting exit code. Records
 * that get through both steps are logged together; a failing record is logged on its own and does
 * not stop the rest.
 */
using System.Diagnostics.CodeAnalysis;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.Exceptions;
using InTouch.Workflows.Extensions;
using InTouch.Workflows.MediatR.Events;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.StateMachine;
using static InTouch.Workflows.StateMachine.Generated.HealingStates;
using Velnonor.Logging;
using InTouch.Logging;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

public class HealRunningOperationsCommandHandler : TestableAsyncRequestHandler<HealRunningOperations>
{
    private readonly IStateMachineFactory _stateMachineFactory;
    private readonly IHealingRepository _healingRepository;
    private readonly IHealingConfigurationsProvider _configurationsProvider;
    private readonly ILogger _logger;
    private readonly IMediator _mediatR;

    protected override async Task Handle(HealRunningOperations request, CancellationToken cancellationToken)
    {
        // One id ties together every payload created in this request, across both passes.
        var healingId = Guid.NewGuid();

        await ForceFailRunningInstallations(cancellationToken, healingId);

        await ForceFailRunningStagings(cancellationToken, healingId); 
    }

    public HealRunningOperationsCommandHandler(
        IStateMachineFactory stateMachineFactory, 
        IHealingRepository healingRepository,
        IHealingConfigurationsProvider configurationsProvider,
        ILogger logger,
        IMediator mediatR)
    {
        _stateMachineFactory = stateMachineFactory;
        _healingRepository = healingRepository;
        _configurationsProvider = configurationsProvider;
        _logger = logger;
        _mediatR = mediatR;
    }

    private async Task ForceFailRunningStagings(CancellationToken cancellationToken, Guid id)
    {
        var runningStages = _healingRepository.GetRunningStages();

        runningStages = ExcludeInTouchIfUpgrading(runningStages);

        var stageFixes = await FixRunningOps(runningStages, id, cancellationToken, CreateStageMachineAndForceFailTransition);

        LogFixes(stageFixes, "stages", (stage) => $"{stage.App} {stage.Version} in {stage.Channel}");
    }

    private async Task ForceFailRunningInstallations(CancellationToken cancellationToken, Guid id)
    {
        var runningInstallations = _healingRepository.GetRunningInstallations();

        runningInstallations = ExcludeInTouchIfUpgrading(runningInstallations);

        var installationsFixes = await FixRunningOps(runningInstallations, id, cancellationToken, CreateInstallMachineAndForceFailTransition);

        LogFixes(installationsFixes, "installations", (stage) => stage.App + " " + stage.Version);
    }

    private IReadOnlyCollection<T> ExcludeInTouchIfUpgrading<T>(IEnumerable<T> runningOps) where T : RunningOp
    {
        // When the service reports an upgrade, records for the service itself are kept out of
        // healing; the name comparison ignores case.
        if (_configurationsProvider.ServiceUpgraded)
        {
            runningOps = runningOps.Where(op => !op.App.Equals(InTouchService.ShortName, StringComparison.InvariantCultureIgnoreCase));
        }
        // Materializing here enumerates the repository result once, before any state machine runs.
        return runningOps.ToList();
    }

    private async Task<IReadOnlyCollection<T>> FixRunningOps<T>(IEnumerable<T> runningOps, Guid id, CancellationToken token, 
        Func<WorkflowPayload, T, CancellationToken, Task<OperationExitCodeEnum>> machineCreatorAndExecutor) where T : RunningOp
    {
        var successFixes = new List<T>();
        foreach (var runningOp in runningOps)
        {
            // The manifest holds only the name, version and channel taken from the record; nothing
            // else is loaded.
            var manifest = new Manifest { Name = runningOp.App, FullVersionName = runningOp.Version, Channel = runningOp.Channel };
            // Each payload gets its own new cancellation source, while the request's token is
            // passed separately to the machine and to the publish.
            var payload = new WorkflowPayload(manifest, runningOp.Context, id, new CancellationTokenSource(), false, true);
            try
            {
                var exitCode = await machineCreatorAndExecutor(payload, runningOp, token);
                await _mediatR.Publish(new OperationFailedEvent(payload, exitCode), token);
                // An op counts as recovered only after both the forced transition and the event
                // publish succeed; if publishing throws, the transition has already run but the op
                // is left out of the success list.
                successFixes.Add(runningOp);
            }
            catch (Exception e)
            {
                // The message adds "in <channel>" only when a channel is set.
                _logger.LogServiceError($"Unexpected error while fixing {typeof(T).Name} for {manifest.Name} {manifest.FullVersionName} {(manifest.Channel != null ? "in " + manifest.Channel : string.Empty)}",
                    nameof(HealRunningOperations), e);
            }
        }

        return successFixes;
    }

    private void LogFixes<T>(IReadOnlyCollection<T> fixes, string descriptor, Func<T, string> selector)
    {
        // Nothing is logged when no op was recovered.
        if (!fixes.Any()) { return; }
        // For example, two recovered stages give "A 1.0 in X, B 2.0 in Y".
        var fixesNames = string.Join(", ", fixes.Select(selector));
        _logger.LogService($"Successfully recovered the following {descriptor}: {fixesNames}", nameof(HealRunningOperations));
    }

    private async Task<OperationExitCodeEnum> CreateInstallMachineAndForceFailTransition(WorkflowPayload payload, RunningInstallation runningOp, CancellationToken token)
    {
        // The machine starts from the status recorded for the running op and is then forced to
        // fail; its resulting state maps to the exit code that the failed event carries.
        var status = await _stateMachineFactory
            .CreateInstallationMachine(payload, runningOp.Status, false)
            .ForceFailTransition(token);

        return status.State.ToOperationExitCodeEnum();
    }

    private async Task<OperationExitCodeEnum> CreateStageMachineAndForceFailTransition(WorkflowPayload payload, RunningStage runningOp, CancellationToken token)
    {
        var status = await _stateMachineFactory
            .CreateStagingMachine(payload, runningOp.Status, false)
            .ForceFailTransition(token);

        return status.State.ToOperationExitCodeEnum();
    }
}
