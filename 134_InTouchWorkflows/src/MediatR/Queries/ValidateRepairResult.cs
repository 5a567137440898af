namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateRepairResult
    {
        /// <summary>
        /// The first value allows repair. Healing blocks it through HealingIsRunning, separately
        /// from other running operations.
        /// </summary>
        CanProceedWithReapir,
        AppNameInvalid,
        VersionIsMandatoryWhenChannelIsSet,
        AppIsNotInstalled,
        VersionIsNotInstalled,
        AppIsRunning,
        OnGoingOperation,
        HealingIsRunning,

        // Verdicts of their own, numbered after the ones above.
        BadChannel,
        RelatedApplicationsAlreadyInstalledWithBadVersions,
        ApplicationsListEmpty,

        // Names the service hosts, the API and the repair checks use for the verdicts above.
        Ok = CanProceedWithReapir,
        CanInstall = CanProceedWithReapir,
        ApplicationNameWasNotProvider = AppNameInvalid,
        FullyQualifiedInValidFormat = AppNameInvalid,
        VersionEmpty = VersionIsMandatoryWhenChannelIsSet,
        BadVersionMask = VersionIsMandatoryWhenChannelIsSet,
        AppNotFound = AppIsNotInstalled,
        NoVersionInstalled = AppIsNotInstalled,
        ApplicationHadBeenNotFound = AppIsNotInstalled,
        VersionNotInstalled = VersionIsNotInstalled,
        NoVersionToRepair = VersionIsNotInstalled,
        ApplicationManagerAlreadyIsRunning = OnGoingOperation
    }
}
