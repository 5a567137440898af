/*
 * Handles WaitTillNextUpdate by asking the mediator for the update timeout and then waiting for
 * that long before completing.
 */
using MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using static InTouch.Workflows.StateMachine.Generated.UpdatingStates;
using InTouch.Workflows.MediatR.CommandHandlers.AutoUpdates;

namespace InTouch.Workflows.MediatR.CommandHandlers.AutoUpdates
{
    public class WaitTillNextUpdateCommandHandler : TestableAsyncRequestHandler<WaitTillNextUpdate>
    {
        private readonly IMediator _mediatR;

        public WaitTillNextUpdateCommandHandler(IMediator mediatR)
        {
            _mediatR = mediatR;
        }

        protected override async Task Handle(WaitTillNextUpdate request, CancellationToken cancellationToken)
        {
            // The inner await runs UpdateTimeoutQuery first, and Task.Delay then waits the
            // returned span. A cancelled token ends the wait with a TaskCanceledException.
            await Task.Delay(await _mediatR.Send(new UpdateTimeoutQuery(), cancellationToken), cancellationToken);
        }
    }
}
