namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Numeric values cross process boundaries. Success is 0, Canceled 1, FailedUnexpectedly 3, and
    /// the install failures run 4 to 10.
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
        FailedRemovingWindowsService
    }
}
