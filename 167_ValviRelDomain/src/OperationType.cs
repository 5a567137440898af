namespace InTouch.Domain
{
    /// <summary>
    /// Stored as int in OperationsLogs.Type and OperationsFailure.Type.
    /// </summary>
    public enum OperationType
    {
        Install,
        Update,
        Repair,
        Uninstall,
        Delete,
        Upgrade,
        Rollback,
        Product,
        Lifecycle,
        Logs,
        Understand,
        clear
    }
}
