/*
 * Event stream carrying TaskSchedulerRun messages between scheduling steps.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.TaskScheduling.Streams.Internal
{
    internal class TaskSchedulerRunsStream : EventsStream<TaskSchedulerRun>
    {
    }
}
