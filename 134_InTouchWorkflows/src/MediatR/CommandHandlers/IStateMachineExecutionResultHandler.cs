/*
 * Contract that turns a state machine's execution result for a workflow command into an
 * OperationResult. The mapper parameter supplies the status-to-exit-code conversion for TStatus.
 */
using System.Threading;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.CommandHandlers
{
    public interface IStateMachineExecutionResultHandler
    {
        OperationResult Handle<TStatus>(
            AppWorkflowCommand command,
            StateMachineExecutionResult<TStatus> result,
            IOperationExitCodeEnumMapper<TStatus> mapper,
            CancellationToken cancellationToken);
    }
}
