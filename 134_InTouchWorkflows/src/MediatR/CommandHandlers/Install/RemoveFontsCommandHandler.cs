/*
 * Handles the font removal step of installation by completing at once, with no work done and no
 * state changed.
 */
using InTouch.MediatR.Definitions;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class RemoveFontsCommandHandler : TestableAsyncRequestHandler<RemoveFonts>
{
    protected override Task Handle(RemoveFonts request, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
