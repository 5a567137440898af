/*
 * Empty IEvent marker types that signal whether enabling or disabling updates succeeded or failed;
 * they carry no data.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.AutoUpdates
{
    public class FailedDisablingUpdatesEvent : IEvent
    {
    }

    public class FailedEnablingUpdatesEvent : IEvent
    {
    }

    public class UpdatesDisabledSuccessfullyEvent : IEvent
    {
    }

    public class UpdatesEnabledSuccessfullyEvent : IEvent
    {
    }
}
