/*
 * Update state machine over UpdateStatus. It is a thin subclass whose constructor passes the
 * mediator, metrics, payload, logger, transition map, starting status and step-progress flag to
 * StateMachineFor.
 */
using Velnonor.Logging;
using InTouch.Metrics;
using InTouch.Workflows.Services.Update;
using InTouch.Workflows.StateMachine;
using InTouch.Workflows.MediatR;
using MediatR;

namespace InTouch.Workflows.Machines
{
    public class UpdateMachine : StateMachineFor<UpdateStatus>
    {
        public UpdateMachine(
            IMediator mediator,
            IServiceMetrics serviceMetrics,
            WorkflowPayload payload,
            ILogger logger,
            IReadOnlyDictionary<UpdateStatus, IState<UpdateStatus>> transitionMap,
            UpdateStatus startingStatus,
            bool reportStepProgress) : base(mediator, serviceMetrics, payload, logger, transitionMap, startingStatus, reportStepProgress)
        {
        }
    }
}
