/*
 * Creates the four kinds of state machine, giving each the shared mediator, logger and metrics
 * plus a generated state map. Installation and staging machines take the caller's payload and an
 * optional starting status. Update and healing machines build their own payload with a fresh Guid,
 * always start on their ready status and publish no step progress events.
 */
using System.Diagnostics.CodeAnalysis;
using InTouch.Domain;
using InTouch.Workflows.Machines;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.Services.Healing;
using InTouch.Workflows.Services.Update;
using InTouch.Workflows.StateMachine.Generated;
using MediatR;
using InTouch.Metrics;
using Velnonor.Logging;

namespace InTouch.Workflows.StateMachine
{
    public class StateMachineFactory : IStateMachineFactory
    {
        private readonly IMediator _mediatR;
        private readonly ILogger _logger;
        private readonly IServiceMetrics _serviceMetrics;

        public StateMachineFactory(IMediator mediatR, ILogger logger, IServiceMetrics serviceMetrics)
        {
            _mediatR = mediatR;
            _logger = logger;
            _serviceMetrics = serviceMetrics;
        }

        /// <summary>
        /// A default startingStatus is passed through unchanged. StateMachineFor falls back to the
        /// map's initial state when that status is not a key in the map.
        /// </summary>
        public IStateMachineFor<InstallationStatus> CreateInstallationMachine(WorkflowPayload payload, InstallationStatus startingStatus = default, bool reportStepProgress = true)
        {
            return new InstallationMachine(_mediatR, _serviceMetrics, payload, _logger, InstallationStates.StateMap, startingStatus, reportStepProgress);
        }

        public IStateMachineFor<StageStatus> CreateStagingMachine(WorkflowPayload payload, StageStatus startingStatus = default, bool reportStepProgress = true)
        {
            return new StagingMachine(_mediatR, _serviceMetrics, payload, _logger, StagingStates.StateMap, startingStatus, reportStepProgress);
        }

        /// <summary>
        /// The caller's source goes into the new UpdatePayload, so the caller and the run share the
        /// same cancellation source.
        /// </summary>
        public IStateMachineFor<UpdateStatus> CreateUpdateMachine(CancellationTokenSource cancellationTokenSource)
        {
            return new UpdateMachine(_mediatR, _serviceMetrics, new UpdatePayload(Guid.NewGuid(), cancellationTokenSource), _logger, UpdatingStates.StateMap, UpdateStatus.ReadyForUpdate, false);
        }

        public IStateMachineFor<HealingStatus> CreateHealingMachine()
        {
            return new HealingMachine(_mediatR, _serviceMetrics, new HealPayload(Guid.NewGuid()), _logger, HealingStates.StateMap, HealingStatus.ReadyForHealing, false);
        }
    }
}
