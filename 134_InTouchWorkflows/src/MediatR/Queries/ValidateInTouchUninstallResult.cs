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
        OnGoingOperation
    }
}
