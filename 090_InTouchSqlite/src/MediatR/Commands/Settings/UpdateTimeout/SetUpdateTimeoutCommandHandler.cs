/*
 * Writes the command's UpdatedTimeout into the settings repository's UpdateTimeout, unlike the
 * toggle handlers, which ignore their payload. Through the base handler it then publishes
 * UpdateTimeoutUpdatedSuccessfullyEvent. On any exception it publishes
 * FailedToUpdateUpdatesTimeoutEvent and rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.UpdateTimeout;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.UpdateTimeout;

public class SetUpdateTimeoutCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<SetUpdateTimeoutCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, SetUpdateTimeoutCommand> UpdateSettingAction =>
        (settingsRepo, payload) => { settingsRepo.UpdateTimeout = payload.UpdatedTimeout; };

    protected override Func<IEvent> SuccessEvent => () => new UpdateTimeoutUpdatedSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedToUpdateUpdatesTimeoutEvent();
}
