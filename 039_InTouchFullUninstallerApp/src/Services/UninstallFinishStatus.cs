/*
 * Outcome of the uninstall; ExecutionResult.ExitCode returns these numeric values unchanged.
 */
namespace InTouch.FullUninstallerApp.Services;

public enum UninstallFinishStatus
{
    Success = 0,
    FailedToStopRunningProcesses = 1,
    FailedToUninstallServices = 2,
    FailedToRemoveRegistryKeys = 3,
    FailedToDeleteFiles = 4,
    UnexpectedFailure = 5,
    Canceled = 6
}
