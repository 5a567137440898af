/*
 * Turns a stream of failed operation attempts for one app into localized tile-prompt error
 * messages. Each attempt is paired with the latest translation set queried from the flow. The
 * attempt's exit code, sometimes together with its operation context, selects a resource key. Most
 * keys are formatted with the app name, and some also take attempt parameters or the installation
 * version. Codes that match no case give an empty string.
 */
using Flow.Reactive;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.Services.Factories.Tile
{
    /// <summary>
    /// Holds only the flow, so one instance can build message streams for any number of apps; each
    /// Create call makes an independent stream.
    /// </summary>
    internal class TilePromptErrorMessageFactory : ITilePromptErrorMessageFactory
    {
        /// <summary>
        /// Translations are queried from the flow on each Create call, not at construction.
        /// </summary>
        readonly IFlow _flow;

        public TilePromptErrorMessageFactory(IFlow flow)
        {
            _flow = flow;
        }

        /// <summary>
        /// Emits nothing until both the failure stream and the translations have produced a value.
        /// After that, a new translation set re-emits the last failure's message in the new
        /// language, and a new failure uses the latest translations. Case order matters because the
        /// context-guarded Cancelled and FailedGeneric arms are checked first. FailedGeneric during
        /// Uninstall gives the uninstall message, while FailedGeneric during Install reaches the
        /// later arm and selects Error_Install_FailedGeneric. Cancelled during Repair or Uninstall
        /// matches no arm and gives an empty string.
        /// </summary>
        public IObservable<string> Create(IObservable<OperationAttempt> failure, string appName)
        {
            // FailedRelatedAppsInstallationStock joins all attempt parameters with commas:
            // parameters "A" and "B" give "A,B", and no parameters give an empty string.
            // FailedToInstallPreRequisites uses only the first parameter, or an empty string if
            // there is none. The version-folder removal, processes-running and stop-service codes
            // cast the attempt to Installation to read Version, so those attempts must be
            // Installation instances. The nested switch sends FailedGeneric, FailedRegisteringApp
            // and FailedUpdatingRelatedApps to the install, repair or update message by context.
            // Any other context gives an empty string.
            return failure
                .CombineLatest(_flow.Query<Translations>(),
                    (f, translations) => (f, translations))
                .Select(tuple => tuple.f.Code switch
                {
                    OperationExitCodeEnum.Cancelled when tuple.f.Context == OperationContext.Install => tuple.translations
                        .ResourceOrDefault("Error_Install_Cancel"),
                    OperationExitCodeEnum.Cancelled when tuple.f.Context == OperationContext.Update => tuple.translations
                        .ResourceOrDefault("Error_Update_Cancel"),
                    OperationExitCodeEnum.FailedGeneric when tuple.f.Context == OperationContext.Uninstall =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Uninstall_FailedGeneric", appName),
                    OperationExitCodeEnum.FailedUninstallingRelatedApp or
                        OperationExitCodeEnum.FailedRemovingDataFiles or
                        OperationExitCodeEnum.FailedDownloadingFiles or
                        OperationExitCodeEnum.FailedRemovingInstallFolder or
                        OperationExitCodeEnum.FailedRemovingFonts or
                        OperationExitCodeEnum.FailedRemovingFirewallRules or
                        OperationExitCodeEnum.FailedUninstallingPreRequisites or
                        OperationExitCodeEnum.FailedRemovingVersionLink or
                        OperationExitCodeEnum.FailedRemovingProgramData =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Uninstall_FailedGeneric", appName),
                    OperationExitCodeEnum.FailedRelatedAppsInstallationStock =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedToInstallRelatedApps",
                            appName,
                            tuple.f.Parameters.Any()
                                ? String.Join(",", tuple.f.Parameters)
                                : String.Empty),
                    OperationExitCodeEnum.FailedToDownloadFiles =>
                        tuple.translations.ResourceOrDefault("Error_Install_FailedToDownloadFiles"),
                    OperationExitCodeEnum.FailedToInstallPreRequisites =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Install_FailedToInstallPreRequisites",
                            tuple.f.Parameters.FirstOrDefault() ?? String.Empty),
                    OperationExitCodeEnum.FailedLinkingToVersion =>
                        tuple.translations.ResourceOrDefault("Error_Install_FailedLinkingToVersion"),
                    OperationExitCodeEnum.FailedCreatingShortcuts =>
                        tuple.translations.ResourceOrDefault("Error_Install_FailedCreatingShortcuts"),
                    OperationExitCodeEnum.FailedAddingAppToRegistry =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedAddingAppToRegistry", appName),
                    OperationExitCodeEnum.FailedStartingWindowsService =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedStartingWindowsService", appName),
                    OperationExitCodeEnum.FailedPreRequisitesRequireRestart =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Install_PreRequisitesRequireRestart",
                            appName),
                    OperationExitCodeEnum.FailedFontInstallation =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Install_FailedToInstallFonts",
                            appName),
                    OperationExitCodeEnum.FailedFirewallRules =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedUpdatingFirewallRules",
                            appName),
                    OperationExitCodeEnum.FailedToCreateVersionFolder =>
                        tuple.translations.ResourceOrDefault("Error_Install_FailedToCreateVersionFolder"),
                    OperationExitCodeEnum.FailedRemovingShortcuts =>
                        tuple.translations.ResourceOrDefault("Error_Install_FailedRemovingShortcuts"),
                    OperationExitCodeEnum.FailedRemovingAppFromRegistry =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedRemovingAppFromRegistry", appName),
                    OperationExitCodeEnum.FailedRemovingWindowsService =>
                        tuple.translations.FormattedResourceOrEmpty("Error_Install_FailedRemovingWindowsService",
                            appName),
                    OperationExitCodeEnum.FailedToRemoveRelatedAppsLink =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedToRemoveRelatedAppsLink",
                            appName),
                    OperationExitCodeEnum.FailedToRemoveVersionFolder =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedToRemoveVersionFolder",
                            appName, ((Installation)tuple.f).Version),
                    OperationExitCodeEnum.FailedDueToProcessesRunning =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedDueToProcessesRunning",
                            appName, ((Installation)tuple.f).Version),
                    OperationExitCodeEnum.FailedToStopWindowsService =>
                        tuple.translations.FormattedResourceOrEmpty(
                            "Error_Install_FailedToStopWindowsService",
                            appName, ((Installation)tuple.f).Version),
                    OperationExitCodeEnum.FailedGeneric or
                        OperationExitCodeEnum.FailedRegisteringApp or
                        OperationExitCodeEnum.FailedUpdatingRelatedApps => (tuple.f.Context) switch
                    {
                        (OperationContext.Install) => tuple.translations
                            .FormattedResourceOrEmpty("Error_Install_FailedGeneric", appName),
                        (OperationContext.Repair) => tuple.translations
                            .FormattedResourceOrEmpty("Error_Repair_FailedGeneric", appName),
                        (OperationContext.Update) => tuple.translations
                            .FormattedResourceOrEmpty("Error_Update_FailedGeneric", appName),
                        _ => String.Empty
                    },
                    _ => String.Empty
                });
        }
    }
}
