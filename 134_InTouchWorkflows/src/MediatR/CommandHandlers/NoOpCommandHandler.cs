/*
 * Handles a NoOp request by doing nothing and returning an already completed task.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.CommandHandlers;

public class NoOpCommandHandler : TestableAsyncRequestHandler<NoOp>
{
    protected override Task Handle(NoOp request, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
