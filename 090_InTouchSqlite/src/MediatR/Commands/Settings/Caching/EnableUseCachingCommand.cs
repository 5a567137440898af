/*
 * Switches caching on by setting the repository's UseCachingEnabled flag to true; the command
 * carries no data. The shared base handler applies the write and publishes
 * CachingEnabledSuccessfullyEvent. If anything throws, it publishes FailedEnablingCachingEvent and
 * rethrows the exception.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.Caching;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.Caching;

public class EnableUseCachingCommand : ICommand
{
}

public class EnableUseCachingCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<EnableUseCachingCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, EnableUseCachingCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.UseCachingEnabled = true; };

    protected override Func<IEvent> SuccessEvent => () => new CachingEnabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedEnablingCachingEvent();
}
