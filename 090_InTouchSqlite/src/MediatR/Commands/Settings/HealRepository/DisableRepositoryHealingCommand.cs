/*
 * Turns repository healing off by setting the repository's HealRepositoryEnabled flag to false;
 * the command carries no data. The shared base handler applies the write and publishes
 * RepositoryHealingDisabledSuccessfullyEvent. If anything throws, it publishes
 * FailedDisablingRepositoryHealingEvent and then rethrows the exception.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.HealRepository;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.HealRepository;

public class DisableRepositoryHealingCommand : ICommand
{
}

public class DisableRepositoryHealingCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<DisableRepositoryHealingCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, DisableRepositoryHealingCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.HealRepositoryEnabled = false; };

    protected override Func<IEvent> SuccessEvent => () => new RepositoryHealingDisabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedDisablingRepositoryHealingEvent();
}
