/*
 * Removes the shortcut items built from the manifest through the shortcut coordinator. The work is
 * synchronous, so a completed task is returned.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Shortcuts;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveShortcutCommandHandler(IShortcutCoordinator _shortcutCoordinator) : TestableAsyncRequestHandler<RemoveShortcuts>
{
    protected override Task Handle(RemoveShortcuts payload, CancellationToken cancellationToken)
    {
        _shortcutCoordinator.RemoveShortcutItems(payload.Manifest);

        return Task.CompletedTask;
    }
}
