/*
 * Lifecycle stages of a task, from pending acquisition through Done.
 */
namespace InTouch.Bootstrap.Components.Tasks
{
    public enum TaskStatus
    {
        PendingAcquisition,
        Acquiring,
        PendingExecuting,
        Executing,
        Done
    }
}
