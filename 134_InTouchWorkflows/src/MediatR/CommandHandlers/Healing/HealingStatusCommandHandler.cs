/*
 * Accepts healing status updates and completes at once without doing any work, so such updates
 * have no effect through this handler.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Healing;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

public class HealingStatusCommandHandler : TestableAsyncRequestHandler<UpdateStatusCommand<HealingStatus>>
{
    protected override Task Handle(UpdateStatusCommand<HealingStatus> request, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
