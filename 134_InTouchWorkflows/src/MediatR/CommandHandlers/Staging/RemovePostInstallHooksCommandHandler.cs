/*
 * Handles the staging step for removing post-install hooks by returning a completed task, so the
 * step always succeeds without any side effects.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class RemovePostInstallHooksCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.RemovePostInstallHooks>
{
    protected override Task Handle(StagingStates.RemovePostInstallHooks request, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
