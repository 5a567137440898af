/*
 * Maps a stage status to an operation exit code. Staged and Undefined count as success.
 */
using System;
using InTouch.Domain;
using InTouch.DTO;

namespace InTouch.Workflows.Extensions
{
    public static class StageStatusExtensions
    {
        public static OperationExitCodeEnum ToOperationExitCodeEnum(this StageStatus value)
        {
            return value == StageStatus.Staged ||
                   value == StageStatus.Undefined
                ? OperationExitCodeEnum.Success
                : Enum.TryParse(value.ToString(), out OperationExitCodeEnum result)
                    ? result
                    : OperationExitCodeEnum.GeneralWorkflowFailure;
        }
    }
}
