/*
 * Outcome codes a setup task can report.
 */
namespace InTouch.Bootstrap.Services
{
    public enum TaskResult
    {
        Success,
        WindowsUpdatesRequiresRestart,
        Failed,
        Canceled,
        TimeoutOnPrerequisiteInstall,
        PrerequisiteRequiresRestart,
        DowngradeDetected,
        InvalidUpgradeScenarioDetected,
        FailedFileInvalid,
        FailedToInstallPrerequisite,
        FailedFileNotFound,
        /// <summary>
        /// Members before this line take 0 through 10, so 11 has no member. The two members that
        /// follow take 13 and 14.
        /// </summary>
        FailedToInstallPayload = 12,
        DeprecatedSetupInstalled,
        SucceededToInstallPayloadButRequiresRestart,
    }
}
