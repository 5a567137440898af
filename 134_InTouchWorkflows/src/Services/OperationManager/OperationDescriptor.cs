/*
 * Pairs a workflow command with the task running it, so an operation's result can be awaited or
 * inspected alongside the command that started it.
 */
using System.Threading.Tasks;
using InTouch.Workflows.MediatR.Commands;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.Workflows.Services.OperationManager;

public class OperationDescriptor
{
    public OperationDescriptor(AppWorkflowCommand command, Task<OperationResult> runningTask)
    {
        Command = command;
        RunningTask = runningTask;
    }

    public AppWorkflowCommand Command { get; }

    public Task<OperationResult> RunningTask { get; }
}
