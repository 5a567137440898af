/*
 * Statuses of the healing machine, from ReadyForHealing through HealCompleted, used as
 * HealingMachine's TStatus.
 */
namespace InTouch.Workflows.Services.Healing
{
    public enum HealingStatus
    {
        ReadyForHealing,
        AutoUpdatesStopped,
        RunningOperationsHealed,
        RepositoryHealed,
        PendingRestartsResumed,
        OrphanFilesPurged,
        InvalidFilesPurged,
        HealCompleted
    }
}
