/*
 * Turns automatic updates on by setting the repository's UpdatesEnabled flag to true; the command
 * carries no data. The shared base handler applies the write and publishes
 * UpdatesEnabledSuccessfullyEvent. If anything throws, it publishes FailedEnablingUpdatesEvent and
 * rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.AutoUpdates;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.AutoUpdates;

public class EnableAutoUpdatesCommand : ICommand
{
}

public class EnableAutoUpdatesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<EnableAutoUpdatesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, EnableAutoUpdatesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.UpdatesEnabled = true; };

    protected override Func<IEvent> SuccessEvent => () => new UpdatesEnabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedEnablingUpdatesEvent();
}
