/*
 * Empty IEvent marker types that signal whether enabling or disabling repository healing succeeded
 * or failed; none carries any data.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Events.Settings.HealRepository
{
    public class FailedDisablingRepositoryHealingEvent : IEvent
    {
    }

    public class FailedEnablingRepositoryHealingEvent : IEvent
    {
    }

    public class RepositoryHealingDisabledSuccessfullyEvent : IEvent
    {
    }

    public class RepositoryHealingEnabledSuccessfullyEvent : IEvent
    {
    }
}
