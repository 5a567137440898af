namespace InTouch.Sqlite.MediatR.Queries
{
    /// <summary>
    /// Reason an application can or cannot be uninstalled.
    /// </summary>
    public enum UninstallStatus
    {
        CanUninstall,
        AppNotFound,
        NoVersionInstalled,
        NoVersionStaged,
        /// <summary>
        /// Other installed applications still declare this one as related.
        /// </summary>
        ExistsAppsThatDependOn,
        CanUninstallWithForce,
        MultipleVersionsAppNeedFirewallRules,
        /// <summary>
        /// The name the uninstall validation reads for <see cref="AppNotFound"/>.
        /// </summary>
        ApplicationNotFound = AppNotFound,
        /// <summary>
        /// The name the uninstall validation reads for <see cref="ExistsAppsThatDependOn"/>.
        /// </summary>
        WithDependenciesAndForce = ExistsAppsThatDependOn
    }
}
