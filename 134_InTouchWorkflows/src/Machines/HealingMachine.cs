/*
 * Healing state machine over HealingStatus. It adds nothing to StateMachineFor and passes the
 * mediator, metrics, payload, logger, status-to-state transition map, starting status and progress
 * flag straight to the base.
 */
using Velnonor.Logging;
using InTouch.Metrics;
using InTouch.Workflows.Services.Healing;
using InTouch.Workflows.StateMachine;
using InTouch.Workflows.MediatR;
using MediatR;

namespace InTouch.Workflows.Machines
{
    public class HealingMachine : StateMachineFor<HealingStatus>
    {
        public HealingMachine(
            IMediator mediator,
            IServiceMetrics serviceMetrics,
            WorkflowPayload payload,
            ILogger logger,
            IReadOnlyDictionary<HealingStatus, IState<HealingStatus>> transitionMap,
            HealingStatus startingStatus,
            bool reportStepProgress) : base(mediator, serviceMetrics, payload, logger, transitionMap, startingStatus, reportStepProgress)
        {
        }
    }
}
