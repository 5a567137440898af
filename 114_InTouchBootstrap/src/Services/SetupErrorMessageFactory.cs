/*
 * Turns a completed setup operation's exit code and context into a translated error message. The
 * first switch, on the exit code, returns a specific resource for most codes, formatted with the
 * app name, its version or the error parameters. The generic codes break out to a second switch on
 * the operation context. Any code or context with no mapping throws ArgumentException, so the
 * caller must pass only failures this class knows.
 */
using System;
using System.Linq;
using InTouch.Bootstrap.Services.Translations;
using InTouch.DTO;
using InTouch.IPC.DTOs.Definitions;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.Bootstrap.Services
{
    internal class SetupErrorMessageFactory : ISetupErrorMessageFactory
    {
        private readonly ITranslationService _translation;

        /// <summary>
        /// The translation service is the factory's only state and serves every lookup.
        /// </summary>
        public SetupErrorMessageFactory(ITranslationService translation)
        {
            _translation = translation;
        }

        public Translation Create(OperationCompleted operationCompleted)
        {
            // GetResource returns fixed text, while GetFormattedResource is handed the listed
            // values in order.
            switch (operationCompleted.ExitCode)
            {
                case OperationExitCodeEnum.CancelledByUser:
                    // A user cancel has messages only for installing and updating, so any other
                    // context throws.
                    if (operationCompleted.Context != OperationContext.Installing && operationCompleted.Context != OperationContext.Updating)
                    {
                        throw new ArgumentException($"OperationAttempt failure {operationCompleted.ExitCode}");
                    }
                    // The check above leaves Updating as the only alternative to Installing.
                    return operationCompleted.Context == OperationContext.Installing
                               ?  _translation.GetResource("Error_Install_Cancel")
                               : _translation.GetResource("Error_Update_Cancel");
                // During uninstall this gets the uninstall message. In other contexts it breaks to
                // the context switch, so FailedGeneric while Repairing yields
                // Error_Repair_FailedGeneric.
                case OperationExitCodeEnum.FailedGeneric:
                    if (operationCompleted.Context == OperationContext.Uninstalling)
                    {
                        return _translation.GetFormattedResource("Error_Uninstall_FailedGeneric", new object[] { operationCompleted.App.Name });
                    }
                    break;
                // These codes all share the uninstall generic message whatever the context.
                // FailedNoPrev during an install still returns Error_Uninstall_FailedGeneric with
                // the app name.
                case OperationExitCodeEnum.FailedCannotChangeWindowsService:
                case OperationExitCodeEnum.FailedCannotCommunicateWithRelatedPackage:
                case OperationExitCodeEnum.FailedCanNotRemoveApp:
                case OperationExitCodeEnum.FailedCanNotStopWindowsService:
                case OperationExitCodeEnum.FailedCouldNotStopRunningApps:
                case OperationExitCodeEnum.FailedNoPrev:
                case OperationExitCodeEnum.FailedCouldNotStopAppsBlockingUninstall:
                case OperationExitCodeEnum.FailedCancelledByToolset:
                case OperationExitCodeEnum.FailedToUninstallRelatedApp:
                    return _translation.GetFormattedResource("Error_Uninstall_FailedGeneric", new object[] { operationCompleted.App.Name });
                // These codes have no message of their own and always continue to the context
                // switch.
                case OperationExitCodeEnum.FailedGenericOperation:
                case OperationExitCodeEnum.FailedGenericUpdateOrInstall:
                    break;

                case OperationExitCodeEnum.FailedToInstallRelatedApp:
                    // The error parameters are joined with bare commas, so ["A", "B"] gives "A,B".
                    // With no parameters, an empty string fills the second value.
                    return _translation.GetFormattedResource("Error_Install_FailedToInstallRelatedApps",
                               new object[]
                               {
                                   operationCompleted.App.Name,
                                   operationCompleted.ErrorParameters.Any()
                                       ? string.Join(",", operationCompleted.ErrorParameters)
                                       : string.Empty
                               });
                case OperationExitCodeEnum.FailedToDownloadFiles:
                    return _translation.GetResource("Error_Install_FailedToDownloadFiles");
                case OperationExitCodeEnum.FailedToInstallPrerequisite:
                    // Only the first error parameter is used, or an empty string when there is
                    // none.
                    return _translation.GetFormattedResource("Error_Install_FailedToInstallPreRequisites",
                        new object[] {operationCompleted.ErrorParameters.FirstOrDefault() ?? string.Empty});
                case OperationExitCodeEnum.FailedLinking:
                    return _translation.GetResource("Error_Install_FailedLinkingToVersion");
                case OperationExitCodeEnum.FailedCreateShortcuts:
                    return _translation.GetResource("Error_Install_FailedCreatingShortcuts");
                case OperationExitCodeEnum.FailedAddingToWindowsRegistry:
                    return _translation.GetFormattedResource("Error_Install_FailedAddingAppToRegistry",
                        new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedAddingWindowsService:
                    return _translation.GetFormattedResource("Error_Install_FailedStartingWindowsService",
                        new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedRebootRequired:
                    return _translation.GetFormattedResource("Error_Install_PreRequisitesRequireRestart", new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedFontsInstall:
                    return _translation.GetFormattedResource("Error_Install_FailedToInstallFonts", new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedFirewallUpdateRule:
                    return _translation.GetFormattedResource("Error_Install_FailedUpdatingFirewallRules", new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedCreateVersionFolder:
                    return _translation.GetResource("Error_Install_FailedToCreateVersionFolder");
                case OperationExitCodeEnum.FailedCanNotRemoveShortcuts:
                    return _translation.GetResource("Error_Install_FailedRemovingShortcuts");
                case OperationExitCodeEnum.FailedCanNotRemoveAppInfoFromRegistry:
                    return _translation.GetFormattedResource("Error_Install_FailedRemovingAppFromRegistry",
                        new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedCanNotRemoveWindowsService:
                    return _translation.GetFormattedResource("Error_Install_FailedRemovingWindowsService",
                        new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedToRemoveRelatedAppLink:
                    return _translation.GetFormattedResource("Error_Install_FailedToRemoveRelatedAppsLink",
                        new object[] {operationCompleted.App.Name});
                case OperationExitCodeEnum.FailedToRemoveVersionFolder:
                    // Formatted with two values: the app name and its full version.
                    return _translation.GetFormattedResource("Error_Install_FailedToRemoveVersionFolder",
                        new object[] {operationCompleted.App.Name, operationCompleted.App.FullVersion });
                // Any exit code not listed above, including a member added to the enum later,
                // throws ArgumentException.
                default:
                    throw new ArgumentException($"OperationAttempt failure {operationCompleted.ExitCode}");
            }
            
            // Unfortunately, for now there are messages that are used in different contexts.
            // Since we already generated the translations (that we cannot change because of the the translation process),
            // we need to group up this translations.
            switch (operationCompleted.Context)
            {
                // Reached only from FailedGeneric outside uninstall and from
                // FailedGenericOperation or FailedGenericUpdateOrInstall.
                case OperationContext.Installing:
                    return _translation.GetFormattedResource("Error_Install_FailedGeneric", new object[]{operationCompleted.App.Name});
                case OperationContext.Repairing:
                    return _translation.GetFormattedResource("Error_Repair_FailedGeneric", new object[] { operationCompleted.App.Name });
                case OperationContext.Updating:
                    return _translation.GetFormattedResource("Error_Update_FailedGeneric", new object[] { operationCompleted.App.Name });
                // Uninstalling and any other context land here, so FailedGenericOperation during
                // an uninstall throws rather than returning a message.
                default:
                    throw new ArgumentException($"OperationAttempt failure {operationCompleted.Context}");
            }
        }
    }
}
