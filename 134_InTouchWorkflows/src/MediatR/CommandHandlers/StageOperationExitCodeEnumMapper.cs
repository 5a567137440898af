/*
 * Turns a staging status into an operation exit code. Staged and ScheduledToStage count as
 * Success. Other statuses map to the exit code with the same name, or to Failed.
 */
using InTouch.Domain;
using InTouch.DTO;
using InTouch.Workflows.Extensions;

namespace InTouch.Workflows.MediatR.CommandHandlers;

public class StageOperationExitCodeEnumMapper : IOperationExitCodeEnumMapper<StageStatus>
{
    public OperationExitCodeEnum Map(StageStatus status)
    {
        if(status == StageStatus.Staged || status == StageStatus.ScheduledToStage)
        {
            return OperationExitCodeEnum.Success;
        }

        return Enum.TryParse(status.ToString(), out OperationExitCodeEnum result) ? result : OperationExitCodeEnum.Failed;
    }
}
