namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Serializable for exchange between processes; values 0 to 5 follow declaration order, so
    /// inserting or reordering members changes them.
    /// </summary>
    [System.Serializable]
    public enum OperationContext
    {
        Install,
        Uninstall,
        Repair,
        Update,
        Healing,
        Resume,
        // Members the services, the app and the setup report that the first list lacked.
        Acquiring,
        AutoUpdate,
        Default,
        Delete,
        InstallApplication,
        Installation,
        InstallationResume,
        Installing,
        Maintenance,
        Manual,
        None,
        NotificationUpdate,
        Prerequisites,
        Product,
        ProductRemoval,
        ProductionMirror,
        Repairing,
        Restore,
        Rollback,
        RunningNow,
        Standard,
        Ui,
        Uninstallation,
        Uninstalling,
        UpdateApplication,
        Updating,
        Upgrade,
        UserInterface,
        Verifying
    }
}
