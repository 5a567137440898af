/*
 * One state of a status machine. It exposes its status, whether its forward or backward step can
 * be cancelled, and its step info, and it progresses, compensates or is forced to fail with the
 * machine passed in as context.
 */
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.Workflows.StateMachine
{
    public interface IState<TStatus>
    {
        TStatus State { get; }

        bool HasCancelableProgression { get; }

        bool HasCancelableCompensation { get; }

        public TransitionStepInfo StepInfo { get; }

        Task<TransitionExecutionResult<TStatus>> TryToProgress(IStateMachineFor<TStatus> context, CancellationToken cancellationToken);

        Task<TransitionExecutionResult<TStatus>> TryToCompensate(IStateMachineFor<TStatus> context, CancellationToken cancellationToken);

        /// <summary>
        /// ForceFail is synchronous and takes a direction, so it can fail either a progression or a
        /// compensation.
        /// </summary>
        TransitionExecutionResult<TStatus> ForceFail(IStateMachineFor<TStatus> context, TransitionDirection direction);
    }
}
