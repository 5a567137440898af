/*
 * Turns purging of invalid files off by setting the repository's PurgeInvalidFilesEnabled flag to
 * false; the command carries no data. The shared base handler applies the write and publishes
 * PurgeInvalidFilesDisabledSuccessfullyEvent. If anything throws, it publishes
 * FailedDisablingPurgeInvalidFilesEvent and then rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.PurgeInvalidFiles;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.PurgeInvalidFiles;

public class DisablePurgeInvalidFilesCommand : ICommand
{
}

public class DisablePurgeInvalidFilesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<DisablePurgeInvalidFilesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, DisablePurgeInvalidFilesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.PurgeInvalidFilesEnabled = false; };

    protected override Func<IEvent> SuccessEvent => () => new PurgeInvalidFilesDisabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedDisablingPurgeInvalidFilesEvent();
}
