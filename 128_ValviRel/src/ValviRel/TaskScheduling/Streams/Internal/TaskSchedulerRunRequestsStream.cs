/*
 * Event stream carrying TaskSchedulerRunRequest messages between scheduling steps.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.TaskScheduling.Streams.Internal
{
    internal class TaskSchedulerRunRequestsStream : EventsStream<TaskSchedulerRunRequest>
    {
    }
}
