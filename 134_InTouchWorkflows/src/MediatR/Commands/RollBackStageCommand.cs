/*
 * Wraps a workflow payload as a MediatR command; the payload is set once and is read-only.
 */
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.MediatR.Definitions;
using MediatR;

namespace InTouch.Workflows.MediatR.Commands;

public class RollBackStageCommand : ICommand
{
	public WorkflowPayload Payload { get; }
	public RollBackStageCommand(WorkflowPayload payload)
	{
		Payload = payload;
	}
}
