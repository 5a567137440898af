/*
 * Drives a workflow through its state map. RunUntil has the current state run its progression or
 * compensation transition, maps the returned status to the next state and moves there, repeating
 * until a stop state is reached. Any exception becomes the current state's forced-fail transition
 * instead. Each move is sent as an UpdateStatusCommand, and the run's duration and outcome go to
 * the service metrics. CurrentState persists between calls, so a later run continues from wherever
 * the previous one stopped.
 */
using System.Diagnostics;
using InTouch.IPC.DTOs.Exceptions;
using InTouch.Logging;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;
using MediatR;
using InTouch.Metrics;
using Velnonor.Logging;

namespace InTouch.Workflows.StateMachine;

/// <summary>
/// IsSuccess is true only when the run ended on the stop state it aimed for. ErrorParameters holds
/// the arguments of the last WorkflowException, or null when none was thrown.
/// </summary>
public class StateMachineExecutionResult<TStatus>
{
	public StateMachineExecutionResult(
		bool isSuccess,
		IState<TStatus> stoppedOn,
		IReadOnlyCollection<string>? errorParameters = null)
	{
		IsSuccess = isSuccess;
		StoppedOn = stoppedOn;
		ErrorParameters = errorParameters;
	}

	public bool IsSuccess { get; }
	public IState<TStatus> StoppedOn { get; }
	public IReadOnlyCollection<string>? ErrorParameters { get; }
}

public class StateMachineFor<TStatus> : IStateMachineFor<TStatus>
{
	private readonly IServiceMetrics _serviceMetrics;
	private readonly ILogger _logger;
	private readonly IMediator _mediator;
	private readonly IReadOnlyDictionary<TStatus, IState<TStatus>> _transitions;

	public WorkflowPayload Payload { get; }
	private bool ReportStepProgress { get; }
	public IState<TStatus> CurrentState { get; private set; }


	/// <summary>
	/// Starts on the map's first state marked IsInitialState; First throws if the map has none.
	/// </summary>
	public StateMachineFor(
		IMediator mediator,
		IServiceMetrics serviceMetrics,
		WorkflowPayload payload,
		ILogger logger,
		IReadOnlyDictionary<TStatus, IState<TStatus>> transitionMap,
		bool reportStepProgress)
		: this(mediator, serviceMetrics, payload, logger, transitionMap, transitionMap.Values.First(state => state is IsInitialState).State,
			reportStepProgress)
	{
	}

	public StateMachineFor(
		IMediator mediator,
		IServiceMetrics serviceMetrics,
		WorkflowPayload payload,
		ILogger logger,
		IReadOnlyDictionary<TStatus, IState<TStatus>> transitionMap,
		TStatus startingStatus,
		bool reportStepProgress)
	{
		_mediator = mediator;
		_serviceMetrics = serviceMetrics;
		Payload = payload;
		ReportStepProgress = reportStepProgress;
		_logger = logger;
		_transitions = transitionMap;
		// The factories pass Undefined when no starting status is asked for: the run then starts on
		// the initial state.
		CurrentState = transitionMap.TryGetValue(startingStatus, out var startingState)
			? startingState
			: transitionMap.Values.First(state => state is IsInitialState);
	}


	/// <summary>
	/// A compensation that lands on the initial state is applied without a status update. Otherwise
	/// the new status is sent first, except in the InstallationResume context, and CurrentState
	/// changes only after the send, so a send that throws leaves the machine where it was.
	/// </summary>
	public async Task MoveTo(TransitionDirection direction, IState<TStatus> nextState, CancellationToken token)
	{
		if (direction == TransitionDirection.Compensation && nextState is IsInitialState)
		{
			CurrentState = nextState;
			return;
		}
		if (Payload.Context != DTO.OperationContext.InstallationResume)
		{
			await _mediator.Send(new UpdateStatusCommand<TStatus>(Payload, nextState.State), token);
		}
		CurrentState = nextState;
	}

	public async Task ExecuteTransitionCommand(IManifestCommand command, CancellationToken cancellationToken)
	{
		await _mediator.Send(command, cancellationToken);
	}

	/// <summary>
	/// Fails the current state outside a run: RunningNow payloads fail in the compensation
	/// direction and all others in the progression direction. The fail status is sent and its state
	/// returned, while CurrentState keeps its old value.
	/// </summary>
	public async Task<IState<TStatus>> ForceFailTransition(CancellationToken cancellationToken)
	{
		var direction = Payload.Context == DTO.OperationContext.RunningNow
			? TransitionDirection.Compensation
			: TransitionDirection.Progression;

		var result = _transitions[CurrentState.State].ForceFail(this, direction);

		await _mediator.Send(new UpdateStatusCommand<TStatus>(Payload, result.NextState), cancellationToken);

		return _transitions[result.NextState];
	}

	public async Task<StateMachineExecutionResult<TStatus>> ProgressUntilCompletion(CancellationToken cancellationToken)
	{
		return await RunWithDirection<IsFinalState>(TransitionDirection.Progression, cancellationToken);
	}

	public async Task<StateMachineExecutionResult<TStatus>> CompensateUntilCompletion(CancellationToken cancellationToken)
	{
		return await RunWithDirection<IsInitialState>(TransitionDirection.Compensation, cancellationToken);
	}

	/// <summary>
	/// For each step, picks the step number and id for the direction, announces the step when
	/// ReportStepProgress is set, then runs the matching transition.
	/// </summary>
	private async Task<StateMachineExecutionResult<TStatus>> RunWithDirection<T>(TransitionDirection transition, CancellationToken cancellationToken)
		where T : IsStopState
	{
		return await RunUntil<T>(transition, async (state, direction, context, token) =>
		{
			var currentStepNumber = direction ==
										TransitionDirection.Progression
				? state.StepInfo.ProgressionStepNumber
				: state.StepInfo.CompensationStepNumber;
			var currentStepId =  direction ==
								 TransitionDirection.Progression
				? state.StepInfo.ProgressionStepId
				: state.StepInfo.CompensationStepId;

			if (ReportStepProgress)
			{
				var @event =
					new StateTransitionStarted(Payload, currentStepNumber, currentStepId, state.StepInfo.TotalKnownSteps);

				await _mediator.Publish(@event, cancellationToken);
			}

			return direction switch
			{
				TransitionDirection.Progression => await state.TryToProgress(context, token),
				TransitionDirection.Compensation => await state.TryToCompensate(context, token),
				var _ => throw new ArgumentOutOfRangeException(nameof(transition), transition, null),
			};
		}, cancellationToken);
	}

	private async Task<StateMachineExecutionResult<TStatus>> RunUntil<TStopState>(TransitionDirection direction, Func<IState<TStatus>, TransitionDirection, StateMachineFor<TStatus>, CancellationToken, Task<TransitionExecutionResult<TStatus>>> runFunc, CancellationToken cancellationToken)
		where TStopState : IsStopState
	{
		LogFormatters.LogStateMachine(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` starting on {CurrentState.State}", GetType().Name);
		var sw = Stopwatch.StartNew();

		// A run that starts on its target stop state does no work and returns success, while the
		// metric records the start as an error.
		if (CurrentState is TStopState)
		{
			LogMetricStoppedOnStart(sw);
			return new StateMachineExecutionResult<TStatus>(true, CurrentState);
		}
		// Keeps the last WorkflowException seen; a later one replaces an earlier one.
		WorkflowException? workflowException = null;
		IState<TStatus> nextState;
		// Stops on any stop state, not only TStopState. For example, if progression from state A
		// throws, the machine moves to A's fail state; if that is a stop state, the run ends there
		// with IsSuccess false.
		do
		{
			var previousState = CurrentState;

			try
			{
				var result = await runFunc(CurrentState, direction, this, cancellationToken);
				// A status with no entry in the map throws KeyNotFoundException here, and the
				// generic catch below handles it as a failure of the current state.
				nextState = _transitions[result.NextState];
				LogFormatters.LogStateMachine(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` {previousState.State} success => running {nextState.State}", GetType().Name);
			}
			catch (WorkflowException ex)
			{
				// Like every catch here, this follows the current state's fail transition in the
				// same direction rather than leaving the loop.
				workflowException = ex;
				var result = CurrentState.ForceFail(this, direction);
				nextState = _transitions[result.NextState];

				LogFormatters.LogStateMachineError(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` {previousState.State} workflowException failure with arguments: {string.Join(",", ex.Arguments)}", GetType().Name, ex);
			}
			catch (Exception ex) when ((ex.InnerException is TaskCanceledException || ex is OperationCanceledException) && cancellationToken.IsCancellationRequested)
			{
				// Counts as a cancellation only when the token really was cancelled, and is logged
				// as a cancel rather than an error. A cancellation exception thrown while the
				// token is still live falls through to the next catch.
				var result = CurrentState.ForceFail(this, direction);
				nextState = _transitions[result.NextState];

				LogFormatters.LogStateMachine(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` {previousState.State} was canceled", GetType().Name);
			}
			catch (Exception ex)
			{
				var result = CurrentState.ForceFail(this, direction);
				nextState = _transitions[result.NextState];

				LogFormatters.LogStateMachineError(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` {previousState.State} unexpected failure", GetType().Name, ex);
			}

			// CancellationToken.None lets the status update go out even after the run was
			// cancelled.
			await MoveTo(direction, nextState, CancellationToken.None);
		}
		while (CurrentState is not IsStopState);

		LogNetworkResumeMetric(sw, cancellationToken, nextState);

		return new StateMachineExecutionResult<TStatus>(CurrentState is TStopState, CurrentState, workflowException?.Arguments);
	}

	/// <summary>
	/// Cancellation takes precedence: a cancelled run that ends on a fail state is reported as
	/// cancelled. Any final state that is not IsFailState counts as success.
	/// </summary>
	private void LogNetworkResumeMetric(Stopwatch sw, CancellationToken cancellationToken, IState<TStatus> finalState)
	{
		sw.Stop(); 
		LogFormatters.LogStateMachine(_logger, $"{Payload.Id} ` {Payload.Manifest.LogDescription} ` finished execution on {CurrentState.State}", GetType().Name);
		var className = GetType().Name;

		if (cancellationToken.IsCancellationRequested)
		{
			_serviceMetrics.ReportWorkflowCancellation(sw, className, true, Payload, $"Cancelled in state '{CurrentState.State}'");
		}
		else if (CurrentState is IsFailState)
		{
			_serviceMetrics.ReportWorkflowError(sw, className, true, Payload, $"Error in state '{CurrentState.State}'");
		}
		else
		{
			_serviceMetrics.ReportWorkflowSuccess(sw, className, true, Payload);
		}
	}

	/// <summary>
	/// Logs the manifest's name, version and channel with the state the run started on.
	/// </summary>
	private void LogMetricStoppedOnStart(Stopwatch sw)
	{
		sw.Stop(); 
		LogFormatters.LogStateMachineWarn(_logger, $"{Payload.Id} ` {Payload.Manifest.Name} | {Payload.Manifest.FullVersionName} | {Payload.Manifest.Channel} ` stopping, {CurrentState.State} is stop state", GetType().Name);
		_serviceMetrics.ReportWorkflowError(sw, GetType().Name, true, Payload, $"Started in stop stop state '{CurrentState.State}'");
	}
}
