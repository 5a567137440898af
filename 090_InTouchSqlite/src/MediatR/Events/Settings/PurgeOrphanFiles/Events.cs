/*
 * Empty IEvent marker types that signal whether enabling or disabling the purge of orphan files
 * succeeded or failed; none carries data.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.PurgeOrphanFiles
{
    public class FailedDisablingPurgeOrphanFilesEvent : IEvent
    {
    }

    public class FailedEnablingPurgeOrphanFilesEvent : IEvent
    {
    }

    public class PurgeOrphanFilesDisabledSuccessfullyEvent : IEvent
    {
    }

    public class PurgeOrphanFilesEnabledSuccessfullyEvent : IEvent
    {
    }
}
