/*
 * Scheduling error with code -4005, naming the definition id that could not be registered without
 * the task folder.
 */
using InTouch.TaskScheduling.Streams.Public;

namespace InTouch.TaskScheduling.Nanos;

public class TaskSchedulerFolderNotAvailable(Guid id) : SchedulingError
{
    public Guid Id { get; } = id;

    public override int Code => -4005;

    public override string Reason { get; } = $"Cannot schedule task {id} since root folder not available in task scheduler.";
}
