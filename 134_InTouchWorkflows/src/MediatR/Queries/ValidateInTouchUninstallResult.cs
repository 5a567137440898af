namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateInTouchUninstallResult
    {
        /// <summary>
        /// Only CanUninstall allows the uninstall to go ahead. The other values give the reason it
        /// is refused.
        /// </summary>
        CanUninstall,
        ExistsAppsInstalled,
        OnGoingOperation,

        // Names the expunge host and the uninstall check use for the verdicts above.
        Success = CanUninstall,
        CanExpunge = CanUninstall,
        CanProceedWithUninstallation = CanUninstall,
        OperationInProgress = OnGoingOperation
    }
}
