namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateUninstallResult
    {
        /// <summary>
        /// Only the first value allows uninstalling. ExistsAppsThatDependOnIt blocks removal while
        /// other apps depend on this one.
        /// </summary>
        CanProceedWithUninstallation,
        AppNameInvalid,
        AppNotFound,
        NoVersionInstalled,
        AppIsRunning,
        OnGoingOperation,
        ExistsAppsThatDependOnIt
    }
}
