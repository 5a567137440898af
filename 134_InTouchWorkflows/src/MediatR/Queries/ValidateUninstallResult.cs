/*
 * Uninstall validation verdicts. Extra names share the values of the core verdicts, so a check
 * against either name matches the same result.
 */
namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateUninstallResult
    {
        CanProceedWithUninstallation,
        AppNameInvalid,
        AppNotFound,
        NoVersionInstalled,
        AppIsRunning,
        OnGoingOperation,
        ExistsAppsThatDependOnIt,

        // Names the service hosts and the API use for the verdicts above.
        Ok = CanProceedWithUninstallation,
        CanInstall = CanProceedWithUninstallation,
        ApplicationNameWasNotProvider = AppNameInvalid,
        FullyQualifiedInValidFormat = AppNameInvalid,
        ApplicationHadBeenNotFound = AppNotFound,
        AppNotInstalled = NoVersionInstalled,
        ApplicationManagerAlreadyIsRunning = OnGoingOperation,
        RelatedApplicationsAlreadyInstalledWithBadVersions = ExistsAppsThatDependOnIt,

        // Verdicts of their own.
        BadVersionMask,
        /// <summary>
        /// BadVersionMask follows the alias before it, which equals ExistsAppsThatDependOnIt (6),
        /// so it becomes 7 and this member becomes 8.
        /// </summary>
        IsNotUpdatableVersion
    }
}
