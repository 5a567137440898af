/*
 * Live view of a state machine. It exposes its payload and current state, runs forward or backward
 * until completion, and moves to a given state in a direction. It also executes a manifest command
 * within a transition and forces the current transition to fail, returning a state.
 */
using System.Threading;
using System.Threading.Tasks;
using InTouch.Workflows.MediatR;

namespace InTouch.Workflows.StateMachine
{
    public interface IStateMachineFor<TStatus>
    {
        WorkflowPayload Payload { get; }

        IState<TStatus> CurrentState { get; }

        Task<StateMachineExecutionResult<TStatus>> ProgressUntilCompletion(CancellationToken cancellationToken);

        Task<StateMachineExecutionResult<TStatus>> CompensateUntilCompletion(CancellationToken cancellationToken);

        Task MoveTo(TransitionDirection direction, IState<TStatus> nextState, CancellationToken token);

        Task ExecuteTransitionCommand(IManifestCommand command, CancellationToken cancellationToken);

        Task<IState<TStatus>> ForceFailTransition(CancellationToken cancellationToken);
    }
}
