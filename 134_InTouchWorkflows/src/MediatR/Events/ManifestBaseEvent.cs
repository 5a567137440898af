/*
 * Base for manifest events that keeps the workflow payload it is given.
 */
namespace InTouch.Workflows.MediatR.Events;

public abstract class ManifestBaseEvent : IManifestEvent
{
    public WorkflowPayload Payload { get; }

    protected ManifestBaseEvent(WorkflowPayload payload)
    {
        Payload = payload;
    }
}
