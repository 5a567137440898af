/*
 * Base for one state of a machine, pairing a forward Progression transition with a backward
 * Compensation one. The running StateMachineFor calls TryToProgress, TryToCompensate or ForceFail,
 * depending on the direction it is moving.
 */
namespace InTouch.Workflows.StateMachine
{
    public abstract class StateDefinition<TStatus> : IState<TStatus>
    {
        protected abstract Transition<TStatus> Progression { get; }
        protected abstract Transition<TStatus> Compensation { get; }
        public abstract TransitionStepInfo StepInfo { get; }
        public abstract TStatus State { get; }

        public bool HasCancelableProgression => Progression.IsCancelable;
        public bool HasCancelableCompensation => Compensation.IsCancelable;

        public async Task<TransitionExecutionResult<TStatus>> TryToProgress(IStateMachineFor<TStatus> context, CancellationToken cancellationToken)
        {
            return await Progression.ExecuteTransition(context, cancellationToken);
        }

        public async Task<TransitionExecutionResult<TStatus>> TryToCompensate(IStateMachineFor<TStatus> context, CancellationToken cancellationToken)
        {
            return await Compensation.ExecuteTransition(context, cancellationToken);
        }

        /// <summary>
        /// Runs no command and only yields the fail status and fail event for the given direction.
        /// Progression is used for every direction value except Compensation.
        /// </summary>
        public TransitionExecutionResult<TStatus> ForceFail(IStateMachineFor<TStatus> context, TransitionDirection direction)
        {
            return direction == TransitionDirection.Compensation
                ? Compensation.ForceFail(context)
                : Progression.ForceFail(context);
        }
    }
}
