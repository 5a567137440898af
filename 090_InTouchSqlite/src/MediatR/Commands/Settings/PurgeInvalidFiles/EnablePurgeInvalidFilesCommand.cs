/*
 * Turns purging of invalid files on by setting the repository's PurgeInvalidFilesEnabled flag to
 * true; the command carries no data. The shared base handler applies the write and publishes
 * PurgeInvalidFilesEnabledSuccessfullyEvent. If anything throws, it publishes
 * FailedEnablingPurgeInvalidFilesEvent and then rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.PurgeInvalidFiles;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.PurgeInvalidFiles;

public class EnablePurgeInvalidFilesCommand : ICommand
{
}

public class EnablePurgeInvalidFilesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<EnablePurgeInvalidFilesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, EnablePurgeInvalidFilesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.PurgeInvalidFilesEnabled = true; };

    protected override Func<IEvent> SuccessEvent => () => new PurgeInvalidFilesEnabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedEnablingPurgeInvalidFilesEvent();
}
