/*
 * Describes one edge of a state machine: the command type to run, plus the status and event type
 * for success and for failure. The constructor compiles expression-tree factories that build the
 * command and events from a WorkflowPayload, so each execution only calls a delegate.
 * ExecuteTransition sends the command through the machine's context and returns the success
 * status. ForceFail returns the fail status without running anything.
 */
using System.Linq.Expressions;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;

namespace InTouch.Workflows.StateMachine
{
	/// <summary>
	/// NextState is a status key that StateMachineFor looks up in its map. Transition builds
	/// AssociatedEvent but does not publish it.
	/// </summary>
	public class TransitionExecutionResult<TStatus>
	{
		public TransitionExecutionResult(bool isSuccess, TStatus nextState, IManifestEvent associatedEvent)
		{
			IsSuccess = isSuccess;
			NextState = nextState;
			AssociatedEvent = associatedEvent;
		}

		public bool IsSuccess { get; }
		public TStatus NextState { get; }
		public IManifestEvent AssociatedEvent { get; }
	}

	public class Transition<TStatus>
	{
		public Transition(TransitionDirection direction, Type commandType, TStatus successState, Type successEventType, TStatus failState, Type failEventType, bool isPrimary)
		{
			Direction = direction;
			SuccessState = successState;
			FailState = failState;
			// The generated tables call the flag isPrimary: a primary (progression) step may be cancelled,
			// a compensating one always runs.
			IsCancelable = isPrimary;

			// Each type needs a public constructor taking only a WorkflowPayload. Otherwise
			// GetConstructor returns null and Expression.New throws while the Transition is being
			// constructed, not on its first run.
			var commandCreator = BuildReflectionCreator<IManifestCommand>(commandType);
			TransitionFunction = (async (IStateMachineFor<TStatus> context, CancellationToken token) =>
			{
				await context.ExecuteTransitionCommand(commandCreator(context.Payload), token);
			});

			var successEventCreator = BuildReflectionCreator<IManifestEvent>(successEventType);
			SuccessEventCreator = (context =>
				successEventCreator(context.Payload));

			var failEventCreator = BuildReflectionCreator<IManifestEvent>(failEventType);
			FailEventCreator = (context =>
				failEventCreator(context.Payload));
		}


		private static Func<WorkflowPayload, T> BuildReflectionCreator<T>(Type commandType)
		{
			var manifestParam = new[] { Expression.Parameter(typeof(WorkflowPayload), "payload") };
			var constructor = BuildReflectionConstructor(
				commandType,
				manifestParam);

			var lambda = Expression.Lambda<Func<WorkflowPayload, T>>(
				constructor,
				manifestParam);
			var creatorFunction = lambda.Compile();

			return creatorFunction;
		}

		private static NewExpression BuildReflectionConstructor(Type type, ParameterExpression[] manifestParam)
		{
			var instanceCreator = Expression.New(type.GetConstructor(new Type[] { typeof(WorkflowPayload) }),
				manifestParam.Cast<Expression>());
			return instanceCreator;
		}

		private TransitionDirection Direction { get; }
		private TStatus SuccessState { get; }
		private TStatus FailState { get; }
		private Func<IStateMachineFor<TStatus>, CancellationToken, Task> TransitionFunction { get; }
		private Func<IStateMachineFor<TStatus>, IManifestEvent> SuccessEventCreator { get; }
		private Func<IStateMachineFor<TStatus>, IManifestEvent> FailEventCreator { get; }
		public bool IsCancelable { get; }

		/// <summary>
		/// Cancellation is checked only before the command runs. With a cancelled token and
		/// IsCancelable false, the command still runs and SuccessState is returned. Exceptions from
		/// the command propagate to the machine's catch blocks.
		/// </summary>
		public async Task<TransitionExecutionResult<TStatus>> ExecuteTransition(IStateMachineFor<TStatus> context, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested && IsCancelable)
			{
				throw new OperationCanceledException($"Skipping transition attempt to {SuccessState} due to cancellation");
			}
			
			await TransitionFunction(context, cancellationToken);
			
			var successEvent = SuccessEventCreator(context);

			return new TransitionExecutionResult<TStatus>(true, SuccessState, successEvent);
		}

		public TransitionExecutionResult<TStatus> ForceFail(IStateMachineFor<TStatus> context)
		{
			var failEvent = FailEventCreator(context);
			return new TransitionExecutionResult<TStatus>(false, FailState, failEvent);
		}
	}
}
