/*
 * Runs one system healing pass at a time. It refuses to start while a pass is running or while
 * CanHealSystem is false. Otherwise it builds a healing state machine from the factory, publishes
 * a started event and drives the machine to completion. The Cancellation property doubles as the
 * running flag: it is set before the machine is created and cleared in the finally block on every
 * exit path. Success or failure events are then published through MediatR.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using MediatR;
using InTouch.Logging;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.Services.Healing;
using InTouch.Workflows.StateMachine;
using InTouch.Workflows.MediatR.Events.Generated;

namespace InTouch.Workflows.Services.OperationManager;

internal class HealingManager : IHealingManager
{
    private readonly IStateMachineFactory _stateMachineFactory;
    private readonly ILogger _logger;
    private readonly IMediator _mediatR;
    private readonly IHealingConfigurationsProvider _healingConfigurationsLoader;

    public HealingManager(
        IStateMachineFactory stateMachineFactory,
        ILogger logger,
        IMediator mediatR,
        IHealingConfigurationsProvider healingConfigurationsLoader)
    {
        _stateMachineFactory = stateMachineFactory;
        _logger = logger;
        _mediatR = mediatR;
        _healingConfigurationsLoader = healingConfigurationsLoader;
        CanHealSystem = true;
    }

    /// <summary>
    /// Callers can only write this flag, setting it to false to block new healing runs; the
    /// constructor starts it at true.
    /// </summary>
    public bool CanHealSystem { private get; set; }

    private CancellationTokenSource Cancellation { get; set; }

    public bool IsHealRunning => Cancellation != null;

    public async Task<SystemHealingStatus> LaunchSystemHealing(bool disableUpgradeMode = false)
    {
        // The running check comes before the CanHealSystem check, so a blocked manager with a run
        // in progress reports AlreadyRunning.
        if (IsHealRunning)
        {
            return SystemHealingStatus.AlreadyRunning;
        }

        if (!CanHealSystem)
        {
            return SystemHealingStatus.OngoingOperations;
        }

        // The upgrade flag is cleared only after both guards pass, so a refused launch leaves the
        // configuration untouched.
        if (disableUpgradeMode)
        {
            _healingConfigurationsLoader.ServiceUpgraded = false;
        }

        IStateMachineFor<HealingStatus> healingMachine = null;
        bool healingSuccess;
        try
        {
            Cancellation = new CancellationTokenSource();

            healingMachine = _stateMachineFactory.CreateHealingMachine();

            await _mediatR.Publish(new HealingStartedEvent(healingMachine.Payload));

            healingSuccess = (await healingMachine.ProgressUntilCompletion(Cancellation.Token)).IsSuccess;
        }
        catch (Exception e)
        {
            _logger.LogServiceWarn("Healing failure before completion", nameof(HealingManager), e);
            // healingMachine is still null when CreateHealingMachine threw, so the failed event
            // then carries a null payload.
            await _mediatR.Publish(new HealingFailedEvent(healingMachine?.Payload));
            return SystemHealingStatus.Failed;
        }
        finally
        {
            Cancellation = null;
        }

        if (healingSuccess)
        {
            _logger.LogService("Healing finished with success", nameof(HealingManager));
            await _mediatR.Publish(new HealingSuccessEvent(healingMachine.Payload));
        }
        else
        {
            _logger.LogServiceWarn("Healing did not finish as expected", nameof(HealingManager));
            await _mediatR.Publish(new HealingFailedEvent(healingMachine.Payload));
        }

        // Launched is returned whether the machine reported success or not; only an exception
        // yields Failed.
        return SystemHealingStatus.Launched;
    }
}
