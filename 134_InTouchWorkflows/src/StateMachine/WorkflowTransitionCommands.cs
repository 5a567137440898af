/*
 * Commands sent through the mediator. Transition commands carry the whole payload, and Transition
 * builds them through a WorkflowPayload constructor. UpdateStatusCommand, sent by StateMachineFor
 * when it changes state, keeps only the manifest and the new status.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.MediatR;

namespace InTouch.Workflows.StateMachine
{
	public abstract class WorkflowTransitionCommand : IManifestCommand
	{
		public WorkflowPayload Payload { get; }

		protected WorkflowTransitionCommand(WorkflowPayload payload)
		{
			Payload = payload;
		}

		public Manifest Manifest => Payload.Manifest;
	}

	public class NoOp : WorkflowTransitionCommand
	{
		public NoOp(WorkflowPayload payload) : base(payload)
		{
		}
	}

	public class UpdateStatusCommand<TStatus> : ICommand
	{
		public Manifest Manifest { get; }
		public TStatus NewStatus { get; }

		public UpdateStatusCommand(WorkflowPayload payload, TStatus newStatus)
		{
			Manifest = payload.Manifest;
			NewStatus = newStatus;
		}
	}
}
