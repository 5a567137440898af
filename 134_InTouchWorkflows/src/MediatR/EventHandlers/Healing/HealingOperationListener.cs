/*
 * Relays healing start and end to the broadcast publisher as IPC messages, with HealingCompleted
 * carrying 0 on success and 1 on failure. After either outcome it restarts automatic updates, but
 * only for a HealPayload and only when the settings query reports that updates are enabled.
 */
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.HealingEvents;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.EventHandlers.Healing;

using InTouch.Sqlite.MediatR.Queries;
using InTouch.Workflows.MediatR.Events.Generated;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Update;
using global::MediatR;

/// <summary>
/// Listen to Healing operation outcomes.
/// </summary>
public class HealingOperationListener :
    IEventHandler<HealingFailedEvent>,
    IEventHandler<HealingSuccessEvent>,
    IEventHandler<HealingStartedEvent>
{
    private readonly IMediator _mediator;
    private readonly IAutomaticUpdatesManager _automaticUpdatesManager;
    private readonly IMessagePublisher _reporter;

    public async Task Handle(HealingSuccessEvent notification, CancellationToken cancellationToken)
    {
        await _reporter.PublishAsync(new HealingCompleted(0));
        // Runs after the publish, so if publishing throws, automatic updates are not relaunched.
        await LaunchAutomaticUpdates(notification.Payload, cancellationToken);
    }

    public async Task Handle(HealingFailedEvent notification, CancellationToken cancellationToken)
    {
        // The failure path still relaunches updates, so a failed heal does not leave them stopped.
        await _reporter.PublishAsync(new HealingCompleted(1));
        await LaunchAutomaticUpdates(notification.Payload, cancellationToken);
    }

    public HealingOperationListener(
        IMediator mediator,
        IAutomaticUpdatesManager automaticUpdatesManager,
        IMessagePublisherFactory reporterFactory)
    {
        // The publisher is resolved once per listener instance for the broadcast host and reused
        // by all three handlers.
        _reporter = reporterFactory.GetOrCreateMessagePublisher(Broadcast.HostName);
        _mediator = mediator;
        _automaticUpdatesManager = automaticUpdatesManager;
    }

    public async Task Handle(HealingStartedEvent notification, CancellationToken cancellationToken)
    {
        await _reporter.PublishAsync(new HealingStarted());
    }

    private async Task LaunchAutomaticUpdates(WorkflowPayload payload, CancellationToken cancellationToken)
    {
        // The && short-circuits, so the enabled query is sent only for heal payloads; other
        // payload types never restart updates.
        if (payload is HealPayload &&
            await _mediator.Send(new UpdatesEnabledQuery(), cancellationToken))
        {
            _automaticUpdatesManager.StartUpdates();
        }
    }
}
