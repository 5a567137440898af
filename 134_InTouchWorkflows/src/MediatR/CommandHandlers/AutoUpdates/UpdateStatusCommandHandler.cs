/*
 * Handles UpdateStatusCommand for UpdateStatus by doing nothing and returning a completed task, so
 * sending that command only completes.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine;
using InTouch.Workflows.Services.Update;

namespace InTouch.Workflows.MediatR.CommandHandlers.AutoUpdates
{
    public class UpdateStatusCommandHandler : TestableAsyncRequestHandler<UpdateStatusCommand<UpdateStatus>>
    {
        protected override Task Handle(UpdateStatusCommand<UpdateStatus> request, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
