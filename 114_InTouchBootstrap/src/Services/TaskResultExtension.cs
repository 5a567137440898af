/*
 * Classifies setup task results. Faulted splits them into failures and successes and counts
 * restart-required outcomes as successes, and Succeeded is its negation.
 * ConvertToSetupFinishStatus maps each result to the SetupFinishStatus of matching meaning. Any
 * value missing from a switch throws ArgumentOutOfRangeException, so a new TaskResult member must
 * be added to both switches.
 */
using System;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services
{
    public static class TaskResultExtension
    {
        public static bool Faulted(this TaskResult result)
        {
            switch (result) 
            {
                // Cancellation, a detected downgrade and a deprecated setup count as faults
                // alongside the explicit failures.
                case TaskResult.Failed:
                case TaskResult.Canceled:
                case TaskResult.TimeoutOnPrerequisiteInstall:
                case TaskResult.DowngradeDetected:
                case TaskResult.InvalidUpgradeScenarioDetected:
                case TaskResult.FailedFileInvalid:
                case TaskResult.FailedToInstallPrerequisite:
                case TaskResult.FailedFileNotFound:
                case TaskResult.FailedToInstallPayload:
                case TaskResult.DeprecatedSetupInstalled:
                    return true;
                // A required restart still counts as success: PrerequisiteRequiresRestart gives
                // Faulted false and Succeeded true.
                case TaskResult.Success:
                case TaskResult.WindowsUpdatesRequiresRestart:
                case TaskResult.PrerequisiteRequiresRestart:
                case TaskResult.SucceededToInstallPayloadButRequiresRestart:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        public static SetupFinishStatus ConvertToSetupFinishStatus(this TaskResult result)
        {
            // Each case maps to a distinct status. The Windows-update and prerequisite restart
            // cases become the matching RebootToContinue statuses.
            switch (result)
            {
                case TaskResult.Success:
                    return SetupFinishStatus.Succeeded;
                case TaskResult.WindowsUpdatesRequiresRestart:
                    return SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue;
                case TaskResult.Failed:
                    return SetupFinishStatus.Failed;
                case TaskResult.Canceled:
                    return SetupFinishStatus.Canceled;
                case TaskResult.TimeoutOnPrerequisiteInstall:
                    return SetupFinishStatus.TimeoutOnPrerequisiteInstall;
                case TaskResult.PrerequisiteRequiresRestart:
                    return SetupFinishStatus.PrerequisitesRequiresRebootToContinue;
                case TaskResult.DowngradeDetected:
                    return SetupFinishStatus.DowngradeDetected;
                case TaskResult.InvalidUpgradeScenarioDetected:
                    return SetupFinishStatus.InvalidUpgradeScenarioDetected;
                case TaskResult.FailedFileInvalid:
                    return SetupFinishStatus.FailedFileInvalid;
                case TaskResult.FailedFileNotFound:
                    return SetupFinishStatus.FailedFileNotFound;
                case TaskResult.FailedToInstallPrerequisite:
                    return SetupFinishStatus.FailedToInstallPrerequisite;
                case TaskResult.FailedToInstallPayload:
                    return SetupFinishStatus.FailedToInstallPayload;
                case TaskResult.DeprecatedSetupInstalled:
                    return SetupFinishStatus.DeprecatedSetupInstalled;
                case TaskResult.SucceededToInstallPayloadButRequiresRestart:
                    return SetupFinishStatus.SucceededToInstallPayloadButRequiresRestart;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        /// <summary>
        /// Because it calls Faulted, an unknown value throws here too instead of returning a
        /// result.
        /// </summary>
        public static bool Succeeded(this TaskResult result) => !Faulted(result);
    }
}
