/*
 * Handles the healing StopAutoUpdates step by awaiting the automatic updates manager's
 * StopUpdates, so the step finishes only when that call completes.
 */
namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

using InTouch.Workflows.Services.Update;
using InTouch.MediatR.Definitions;
using StateMachine.Generated;

public class StopAutoUpdateCommandHandler : TestableAsyncRequestHandler<HealingStates.StopAutoUpdates>
{
    private readonly IAutomaticUpdatesManager _automaticUpdatesManager;

    public StopAutoUpdateCommandHandler(IAutomaticUpdatesManager automaticUpdatesManager)
    {
        _automaticUpdatesManager = automaticUpdatesManager;
    }

    protected override async Task Handle(HealingStates.StopAutoUpdates notification, CancellationToken cancellationToken)
    {
        // Any exception from StopUpdates is not caught here and reaches whatever awaits this
        // handler.
        await _automaticUpdatesManager.StopUpdates();
    }
}
