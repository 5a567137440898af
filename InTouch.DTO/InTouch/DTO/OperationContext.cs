namespace InTouch.DTO
{
    /// <summary>
    /// Shared by the IPC messages, the workflows, the catalog and the app; the values travel
    /// between processes, so members are only ever appended.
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
