/*
 * Handles the staging step for adding post-install hooks by returning a completed task, so the
 * step always succeeds without doing any work.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class AddPostInstallHooksCommandHandler
    : TestableAsyncRequestHandler<StagingStates.AddPostInstallHooks>
{
    protected override Task Handle(StagingStates.AddPostInstallHooks request, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
