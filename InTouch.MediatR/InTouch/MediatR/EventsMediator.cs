using InTouch.MediatR.Definitions;
using MediatR;

namespace InTouch.MediatR;

/// <summary>
/// Publishes events through MediatR to all their handlers.
/// </summary>
public class EventsMediator(IMediator mediator) : IEventsMediator
{
    public Task Publish(IEvent @event, CancellationToken cancellationToken = default) =>
        mediator.Publish(@event, cancellationToken);
}
