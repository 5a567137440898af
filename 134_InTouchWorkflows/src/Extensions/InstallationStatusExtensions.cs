/*
 * Maps an installation status to an operation exit code. Undefined and Completed count as success.
 */
using System;
using InTouch.Domain;
using InTouch.DTO;

namespace InTouch.Workflows.Extensions
{
    public static class InstallationStatusExtensions
    {
        public static OperationExitCodeEnum ToOperationExitCodeEnum(this InstallationStatus value)
        {
            return value == InstallationStatus.Undefined ||
                   value == InstallationStatus.Completed
                ? OperationExitCodeEnum.Success
                : Enum.TryParse(value.ToString(), out OperationExitCodeEnum result)
                    ? result
                    : OperationExitCodeEnum.GeneralWorkflowFailure;
        }
    }
}
