/*
 * Two empty IEvent markers that signal whether changing the updates timeout succeeded or failed.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.UpdateTimeout
{
    public class FailedToUpdateUpdatesTimeoutEvent : IEvent
    {
    }

    public class UpdateTimeoutUpdatedSuccessfullyEvent : IEvent
    {
    }
}
