namespace InTouch.Domain
{
    /// <summary>
    /// Stored as int in PreRequisiteLogs.Result.
    /// </summary>
    public enum PreRequisiteResult
    {
        Installed,
        InstalledTemp,
        Failed,
        FailedToExecuteBySystem,
        RequiresAdminPrivileges,
        RequiresReboot,
        RequiresRestart,
        WaitingForReboot
    }
}
