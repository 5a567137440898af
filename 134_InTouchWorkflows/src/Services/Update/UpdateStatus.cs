/*
 * Statuses the update machine moves through, used as UpdateMachine's TStatus.
 */
namespace InTouch.Workflows.Services.Update
{
    public enum UpdateStatus
    {
        ReadyForUpdate,
        ApplicationsUpdated,
        CheckForUpdates,
        AutoUpdateStopped
    }
}
