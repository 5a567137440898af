namespace InTouch.DTO
{
    /// <summary>
    /// Shared by the IPC messages, the workflows, the catalog and the app; the values travel
    /// between processes, so members are only ever appended.
    /// </summary>
    [System.Serializable]
    public enum OperationExitCodeEnum
    {
        //
        // Summary:
        //     Operation was completed successfully.
        Success,
        //
        // Summary:
        //     Operation was canceled by the user/an unexpected actor during execution.
        Canceled,
        //
        // Summary:
        //     Operation has failed due to the failure of one of its steps; that step was expected
        //     to consider this.
        FailedUnexpectedly = 3,
        FailedToInstallRelatedApps,
        FailedToDownloadFiles,
        FailedToInstallPreRequisites,
        FailedLinkingToVersion,
        FailedCreatingShortcuts,
        FailedAddingAppToRegistry,
        FailedStartingWindowsService,
        //
        // Summary:
        //     Sequence of operation (Install or Update) completed successfully along with installation of prerequisites,
        //     which require system restart.
        PreRequisitesRequireRestart = 19,
        /// <summary>
        /// The explicit 11 starts the removal failures at 11 to 18, so they sit between 10 and
        /// PreRequisitesRequireRestart at 19 without overlapping.
        /// </summary>
        FailedToRemoveApp = 11,
        FailedToRemoveOrphanFiles,
        FailedToCreateVersionFolder,
        FailedToRemovePreRequisites,
        FailedUnlinkingVersion,
        FailedRemovingShortcuts,
        FailedRemovingAppFromRegistry,
        FailedRemovingWindowsService,
        // Members the services, the app and the setup report that the first list lacked.
        AppIsRunning,
        Cancelled,
        CancelledByUser,
        Failed,
        FailedAddingToWindowsRegistry,
        FailedAddingWindowsService,
        FailedByTimeoutError,
        FailedCanNotRemoveApp,
        FailedCanNotRemoveAppInfoFromRegistry,
        FailedCanNotRemoveShortcuts,
        FailedCanNotRemoveWindowsService,
        FailedCanNotStopWindowsService,
        FailedCancelledByToolset,
        FailedCannotChangeWindowsService,
        FailedCannotCommunicateWithRelatedPackage,
        FailedCouldNotStopAppsBlockingUninstall,
        FailedCouldNotStopRunningApps,
        FailedCreateShortcuts,
        FailedCreateVersionFolder,
        FailedDownloadingFiles,
        FailedDueToProcessesRunning,
        FailedFirewallRules,
        FailedFirewallUpdateRule,
        FailedFontInstallation,
        FailedFontsInstall,
        FailedGeneric,
        FailedGenericOperation,
        FailedGenericUpdateOrInstall,
        FailedLinking,
        FailedNoPrev,
        FailedPostInstallHooks,
        FailedPreRequisitesRequireRestart,
        FailedRebootRequired,
        FailedRegisteringApp,
        FailedRelatedAppsInstallationStock,
        FailedRemovingDataFiles,
        FailedRemovingFirewallRules,
        FailedRemovingFonts,
        FailedRemovingInstallFolder,
        FailedRemovingPostInstallHooks,
        FailedRemovingProgramData,
        FailedRemovingVersionLink,
        FailedToApplyRetentionPolicy,
        FailedToInstallFonts,
        FailedToInstallPrerequisite,
        FailedToInstallRelatedApp,
        FailedToRemoveFonts,
        FailedToRemovePreRequisitesLog,
        FailedToRemoveRelatedAppLink,
        FailedToRemoveRelatedAppsLink,
        FailedToRemoveStagedApp,
        FailedToRemoveVersionFolder,
        FailedToStopWindowsService,
        FailedToStopWindowsServiceError,
        FailedToUninstallRelatedApp,
        FailedUninstallingPreRequisites,
        FailedUninstallingRelatedApp,
        FailedUpdatingFirewallRules,
        FailedUpdatingRelatedApps,
        GeneralInstallationError,
        GeneralWorkflowFailure,
        ProcessIsStillRunningError,
        Timeout,
        UnhandledException
    }
}
