/*
 * Setup kinds, reported by each ISetupExecutor through its Type property.
 */
namespace InTouch.Workflows.Services.PreRequisites.Installer
{
    public enum SetupType
    {
        Exe,
        Msi,
        NotSupported,
        TaskScheduler,
        TaskSchedulerMsi
    }
}
