/*
 * Holds step numbering for a state's two transitions. RunWithDirection reads the progression or
 * compensation number and id according to the direction and reports them with TotalKnownSteps in
 * StateTransitionStarted.
 */
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.Workflows.StateMachine;

public class TransitionStepInfo
{
	public int ProgressionStepNumber { get; }
	public OperationStepsEnum ProgressionStepId { get; }
	public int CompensationStepNumber { get; }
	public OperationStepsEnum CompensationStepId { get; }
	public int TotalKnownSteps { get; }

	public TransitionStepInfo(int totalKnownSteps,
		int progressionStepNumber, OperationStepsEnum progressionStepId, int compensationStepNumber, OperationStepsEnum compensationStepId)
	{
		TotalKnownSteps = totalKnownSteps;
		ProgressionStepNumber = progressionStepNumber;
		ProgressionStepId = progressionStepId;
		CompensationStepNumber = compensationStepNumber;
		CompensationStepId = compensationStepId;
	}
}
