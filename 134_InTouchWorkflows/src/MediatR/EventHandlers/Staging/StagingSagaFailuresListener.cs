/*
 * Sends a rollback for any event handled as IStagingFailedEvent, passing the failed event's
 * payload to RollBackStageCommand. Any exception from the rollback is logged with the operation id
 * and not rethrown.
 */
namespace InTouch.Workflows.MediatR.EventHandlers.Staging;

using InTouch.Workflows.MediatR.Commands;
using Velnonor.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.MediatR.Events;
using InTouch.Logging;
using global::MediatR;

public class StagingSagaFailuresListener : IStagingFailuresListener, IEventHandler<IStagingFailedEvent>
{
    private readonly IMediator _mediatR;
    private readonly ILogger _logger;

    public async Task Handle(IStagingFailedEvent evnt, CancellationToken cancellationToken)
    {
        await InvokeRollBack(evnt);
    }

    public StagingSagaFailuresListener(IMediator mediatR, ILogger logger)
    {
        _mediatR = mediatR;
        _logger = logger;
    }

    private async Task InvokeRollBack(IStagingFailedEvent evnt)
    {
        try
        {
            await _mediatR.Send(new RollBackStageCommand(evnt.Payload));
        }
        catch (Exception ex)
        {
            // Catching here keeps a failed rollback from propagating back to whoever published the
            // staging failure.
            _logger.LogServiceError($"Unexpected error while performing rollback for operation {evnt.Payload.Id}", nameof(StagingSagaFailuresListener), ex);
        }
    }
}
