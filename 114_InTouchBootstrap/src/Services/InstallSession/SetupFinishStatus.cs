/*
 * Outcomes a setup run can end with: success, cancellation, reboot waits and specific failure
 * causes.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public enum SetupFinishStatus
    {
        Succeeded,
        SucceededToInstallPayloadButRequiresRestart,
        Failed,
        Canceled,
        TimeoutOnPrerequisiteInstall,
        WaitingForReboot,
        WindowsUpdatesRequiresRebootToContinue,
        PrerequisitesRequiresRebootToContinue,
        DowngradeDetected,
        PreviousUninstallRequiresReboot,
        InvalidUpgradeScenarioDetected,
        FailedFileInvalid,
        FailedToInstallPrerequisite,
        FailedFileNotFound,
        /// <summary>
        /// Pinned to 15, so no member has the value 14, and the four members that follow take 16 to
        /// 19.
        /// </summary>
        FailedToInstallPayload = 15,
        ExecutionFromBrowserTempFolderIsDenied,
        DeprecatedSetupInstalled,
        QuietModeNotSupported,
        FailedPayloadPackageNotFound,
    }
}
