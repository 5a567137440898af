/*
 * Turns an installation status into an operation exit code. Both scheduled states, install and
 * uninstall, count as Success. Any other status maps to the exit code with the same name, or to
 * Failed if no such name exists.
 */
using InTouch.Domain;
using InTouch.DTO;
using InTouch.Workflows.Extensions;

namespace InTouch.Workflows.MediatR.CommandHandlers;

public class InstallationOperationExitCodeEnumMapper : IOperationExitCodeEnumMapper<InstallationStatus>
{
    public OperationExitCodeEnum Map(InstallationStatus status)
    {
        if(status == InstallationStatus.ScheduledToUninstall || status == InstallationStatus.ScheduledToInstall)
        {
            return OperationExitCodeEnum.Success;
        }

        return Enum.TryParse(status.ToString(), out OperationExitCodeEnum result) ? result : OperationExitCodeEnum.Failed;
    }
}
