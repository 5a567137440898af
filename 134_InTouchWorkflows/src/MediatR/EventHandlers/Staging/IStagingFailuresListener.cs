namespace InTouch.Workflows.MediatR.EventHandlers.Staging;

using InTouch.MediatR.Definitions;
using InTouch.Workflows.MediatR.Events;

/// <summary>
/// Listens to staging failures to roll the stage back.
/// </summary>
public interface IStagingFailuresListener : IEventHandler<IStagingFailedEvent>
{
}
