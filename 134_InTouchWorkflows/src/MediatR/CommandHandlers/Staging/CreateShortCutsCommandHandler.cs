/*
 * Ensures the staged application's shortcut items through the shortcut coordinator, telling it
 * whether the current operation is an upgrade and passing the cancellation token along.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Shortcuts;
using InTouch.Workflows.StateMachine.Generated;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class CreateShortCutsCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.CreateShortcuts>
{
    private readonly IShortcutCoordinator _shortcutCoordinator;

    protected override Task Handle(StagingStates.CreateShortcuts payload, CancellationToken cancellationToken)
    {
        // Only the Upgrade context counts as an update. Every other context, including Install and
        // Repair, is passed as false.
        var isUpdate = payload.Payload.Context is DTO.OperationContext.Upgrade;
        _shortcutCoordinator.EnsureShortcutItems(payload.Manifest, isUpdate, cancellationToken);
        return Task.CompletedTask;
    }

    public CreateShortCutsCommandHandler(IShortcutCoordinator shortcutCoordinator)
    {
        _shortcutCoordinator = shortcutCoordinator;
    }
}
