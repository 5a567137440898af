/*
 * Switches caching off by setting the repository's UseCachingEnabled flag to false; the command
 * carries no data. The shared base handler applies the write and publishes
 * CachingDisabledSuccessfullyEvent. If anything throws, it publishes FailedDisablingCachingEvent
 * and rethrows the exception.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.Caching;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.Caching;

public class DisableUseCachingCommand : ICommand
{
}

public class DisableUseCachingCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<DisableUseCachingCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, DisableUseCachingCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.UseCachingEnabled = false; };

    protected override Func<IEvent> SuccessEvent => () => new CachingDisabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedDisablingCachingEvent();
}
