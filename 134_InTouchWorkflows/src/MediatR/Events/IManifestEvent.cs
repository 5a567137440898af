/*
 * Notification event that carries the workflow payload it concerns.
 */
using InTouch.MediatR.Definitions;
using MediatR;

namespace InTouch.Workflows.MediatR.Events
{
    public interface IManifestEvent : IEvent, INotification
    {
        WorkflowPayload Payload { get; }
    }
}
