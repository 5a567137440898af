/*
 * Turns repository healing on by setting the repository's HealRepositoryEnabled flag to true; the
 * command carries no data. The shared base handler applies the write and publishes
 * RepositoryHealingEnabledSuccessfullyEvent. If anything throws, it publishes
 * FailedEnablingRepositoryHealingEvent and then rethrows the exception.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.HealRepository;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.HealRepository;

public class EnableRepositoryHealingCommand : ICommand
{
}

public class EnableRepositoryHealingCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<EnableRepositoryHealingCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, EnableRepositoryHealingCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.HealRepositoryEnabled = true; };

    protected override Func<IEvent> SuccessEvent => () => new RepositoryHealingEnabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedEnablingRepositoryHealingEvent();
}
