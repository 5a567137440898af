using Flow.Reactive.Streams.Ephemeral;

namespace ValviRel.TaskScheduling.Streams.Internal
{
    /// <summary>
    /// Event stream of task instances that have started.
    /// </summary>
    internal class TaskSchedulerRunsStream : EventsStream<TaskSchedulerRun>
    {
    }
}
