/*
 * Uninstall outcomes, from Success at zero through specific failure steps to UnknownResult at six.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public enum UninstallFinishStatus
    {
        Success,
        FailedToStopRunningProcesses,
        FailedToUninstallServices,
        FailedToRemoveRegistryKeys,
        FailedToDeleteFiles,
        UnexpectedFailure,
        UnknownResult
    }
}
