/*
 * Empty IEvent marker types that signal whether enabling or disabling caching succeeded or failed;
 * they carry no data.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.Caching
{
    public class CachingDisabledSuccessfullyEvent : IEvent
    {
    }

    public class CachingEnabledSuccessfullyEvent : IEvent
    {
    }

    public class FailedDisablingCachingEvent : IEvent
    {
    }

    public class FailedEnablingCachingEvent : IEvent
    {
    }
}
