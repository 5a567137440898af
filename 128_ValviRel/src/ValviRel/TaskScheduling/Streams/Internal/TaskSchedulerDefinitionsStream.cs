/*
 * Event stream carrying TaskSchedulerDefinition messages between scheduling steps.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.TaskScheduling.Streams.Internal
{
    internal class TaskSchedulerDefinitionsStream : EventsStream<TaskSchedulerDefinition>
    {
    }
}
