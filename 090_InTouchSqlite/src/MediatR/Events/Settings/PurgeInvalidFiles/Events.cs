/*
 * Empty IEvent marker types that signal whether enabling or disabling the purge of invalid files
 * succeeded or failed; none carries data.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.PurgeInvalidFiles
{
    public class FailedDisablingPurgeInvalidFilesEvent : IEvent
    {
    }

    public class FailedEnablingPurgeInvalidFilesEvent : IEvent
    {
    }

    public class PurgeInvalidFilesDisabledSuccessfullyEvent : IEvent
    {
    }

    public class PurgeInvalidFilesEnabledSuccessfullyEvent : IEvent
    {
    }
}
