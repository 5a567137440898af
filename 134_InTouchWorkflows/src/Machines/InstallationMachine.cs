/*
 * Installation state machine over InstallationStatus. The constructor only forwards its
 * dependencies, the transition map from each status to its state, the starting status and the
 * step-progress flag to StateMachineFor.
 */
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.Metrics;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.StateMachine;
using MediatR;

namespace InTouch.Workflows.Machines
{
    public class InstallationMachine : StateMachineFor<InstallationStatus>
    {
        public InstallationMachine(
            IMediator mediator,
            IServiceMetrics serviceMetrics,
            WorkflowPayload payload,
            ILogger logger,
            IReadOnlyDictionary<InstallationStatus, IState<InstallationStatus>> transitionMap,
            InstallationStatus startingStatus,
            bool reportStepProgress)
            : base(mediator, serviceMetrics, payload, logger, transitionMap, startingStatus, reportStepProgress)
        {
        }
    }
}
