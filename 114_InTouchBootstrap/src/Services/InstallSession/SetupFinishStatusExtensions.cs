/*
 * Sorts setup finish statuses into those that can be retried and those that cannot, for callers
 * deciding whether to offer another attempt.
 */
namespace InTouch.Bootstrap.Services.InstallSession;

public static class SetupFinishStatusExtensions
{
    //retry for those reasons doesn't make sense
    public static bool CanRetry(this SetupFinishStatus status)
    {
        // Works as a deny-list: any status not named here counts as retryable, including an enum
        // member added later. Success, pending restarts, cancel, version conflicts, prerequisite
        // problems and missing or invalid files return false.
        return status is not (
                SetupFinishStatus.Succeeded or
                SetupFinishStatus.SucceededToInstallPayloadButRequiresRestart or
                SetupFinishStatus.Canceled or
                SetupFinishStatus.DowngradeDetected or
                SetupFinishStatus.InvalidUpgradeScenarioDetected or
                SetupFinishStatus.PrerequisitesRequiresRebootToContinue or
                SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue or
                SetupFinishStatus.PreviousUninstallRequiresReboot or
                SetupFinishStatus.FailedToInstallPrerequisite or
                SetupFinishStatus.TimeoutOnPrerequisiteInstall or
                SetupFinishStatus.WaitingForReboot or
                SetupFinishStatus.ExecutionFromBrowserTempFolderIsDenied or
                SetupFinishStatus.DeprecatedSetupInstalled or
                SetupFinishStatus.QuietModeNotSupported or
                SetupFinishStatus.FailedPayloadPackageNotFound or
                SetupFinishStatus.FailedFileInvalid or
                SetupFinishStatus.FailedFileNotFound);
    }
}
