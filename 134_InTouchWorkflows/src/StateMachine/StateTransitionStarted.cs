/*
 * Published before each step when step reporting is on. It carries the step's number, its
 * OperationStepsEnum id and the total known steps.
 */
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;

namespace InTouch.Workflows.StateMachine;

public class StateTransitionStarted : ManifestBaseEvent
{
	public OperationStepsEnum CurrentStepId { get; }
	public int CurrentStep { get; }
	public int TotalSteps { get; }

	public StateTransitionStarted(WorkflowPayload payload, int currentStep, OperationStepsEnum currentStepId, int totalSteps) : base(payload)
	{
		CurrentStepId = currentStepId;
		CurrentStep = currentStep;
		TotalSteps = totalSteps;
	}
}
