/*
 * Turns a state machine run into an OperationResult, in this order: success first, then
 * cancellation. Otherwise it logs the failure and maps the stopped-on state through the given
 * mapper, keeping any error parameters.
 */
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Logging;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.StateMachine;
using Velnonor.Logging;

namespace InTouch.Workflows.MediatR.CommandHandlers;

internal class StateMachineExecutionResultHandler(ILogger _logger) : IStateMachineExecutionResultHandler
{
    public OperationResult Handle<TStatus>(AppWorkflowCommand command, StateMachineExecutionResult<TStatus> result, IOperationExitCodeEnumMapper<TStatus> mapper, CancellationToken cancellationToken)
    {
        if(result.IsSuccess)
        {
            return new(DTO.OperationExitCodeEnum.Success);
        }

        // Cancellation is checked only after a failed run, so a run that finished despite a cancel
        // request still reports Success.
        if(cancellationToken.IsCancellationRequested)
        {
            return new(DTO.OperationExitCodeEnum.Canceled, result?.ErrorParameters);
        }

        _logger.LogServiceError($"Unexpected failure of {command.Payload.Manifest.Name} {command.Payload.Manifest.FullVersionName} on {result.StoppedOn.State}", nameof(InstallCommandHandler));
        return new(mapper.Map(result.StoppedOn.State), result?.ErrorParameters);
    }
}
