/*
 * Staging state machine over StageStatus. It has no logic of its own and hands the mediator,
 * metrics, payload, logger, transition map, starting status and progress flag to the base.
 */
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.Metrics;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.StateMachine;
using MediatR;

namespace InTouch.Workflows.Machines
{
    public class StagingMachine : StateMachineFor<StageStatus>
    {
        public StagingMachine(
            IMediator mediator,
            IServiceMetrics serviceMetrics,
            WorkflowPayload payload,
            ILogger logger,
            IReadOnlyDictionary<StageStatus, IState<StageStatus>> transitionMap,
            StageStatus startingStatus,
            bool reportStepProgress)
            : base(mediator, serviceMetrics, payload, logger, transitionMap, startingStatus, reportStepProgress)
        {
        }
    }
}
