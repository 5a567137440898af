/*
 * Turns automatic updates off by setting the repository's UpdatesEnabled flag to false; the
 * command itself carries no data. The shared base handler runs that write and then publishes
 * UpdatesDisabledSuccessfullyEvent. If anything throws, it publishes FailedDisablingUpdatesEvent
 * and rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.AutoUpdates;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.AutoUpdates;

public class DisableAutoUpdatesCommand : ICommand
{
}

public class DisableAutoUpdatesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<DisableAutoUpdatesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, DisableAutoUpdatesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.UpdatesEnabled = false; };

    protected override Func<IEvent> SuccessEvent => () => new UpdatesDisabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedDisablingUpdatesEvent();
}
