namespace InTouch.DTO
{
    /// <summary>
    /// Same members and values as the message-side enum of InTouch.IPC.DTOs, so a value cast
    /// from one to the other keeps its meaning.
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
