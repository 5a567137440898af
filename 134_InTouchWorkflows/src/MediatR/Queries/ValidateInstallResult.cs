/*
 * Install validation verdicts. Alias names are set equal to the core verdicts, so each alias
 * compares equal to its core name; for example, Ok, Valid and CanInstall all equal 0. ToString on
 * a shared value may print any of its names.
 */
namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateInstallResult
    {
        CanProceedWithInstallation,
        AppNameInvalid,
        VersionInvalid,
        ChannelInvalid,
        AlreadyInstalled,
        HigherVersionAlreadyInstalled,
        ManifestNotFound,
        VersionDowngradeRejected,
        Installing,
        Staging,
        RestartRequired,
        OnGoingOperation,

        // Names the service hosts, the API and the related-app checks use for the verdicts above.
        Ok = CanProceedWithInstallation,
        Valid = CanProceedWithInstallation,
        CanInstall = CanProceedWithInstallation,
        ApplicationNameWasNotProvider = AppNameInvalid,
        BadVersionMask = VersionInvalid,
        FullyQualifiedInValidFormat = VersionInvalid,
        ApplicationHadBeenNotFound = ManifestNotFound,
        ApplicationIsUpToDate = AlreadyInstalled,
        HigherVersionInstalled = HigherVersionAlreadyInstalled,
        CantInstallLowerVersion = VersionDowngradeRejected,
        IsNotUpdatableVersion = VersionDowngradeRejected,
        WorkflowAlreadyExists = OnGoingOperation,
        /// <summary>
        /// The core members count from 0, so OnGoingOperation is 11, and both this alias and
        /// WorkflowAlreadyExists equal it.
        /// </summary>
        ApplicationManagerAlreadyIsRunning = OnGoingOperation,

        // Verdicts of their own.
        VersionEmpty,
        /// <summary>
        /// VersionEmpty has no explicit value, so it follows the alias before it (11) and becomes
        /// 12, and this member becomes 13. Adding or moving an alias above shifts these numbers.
        /// </summary>
        OnGoingUpdate,
        OnGoingInstallWithLowerVersion,
        OnGoingInstallWithHigherOrEqualVersion,
        AnotherHigherVersionXmlServiceAlreadyInstalled,
        ReadyToUpgrade,
        RequiresUpdateOnly,
        CheckLatestRequired,
        RelatedApplicationsAlreadyInstalledWithBadVersions,
        ApplicationsListEmpty,
        InstallationIsNotAllowed
    }
}
