/*
 * Turns purging of orphan files on by setting the repository's PurgeOrphanFilesEnabled flag to
 * true; the command carries no data. The shared base handler applies the write and publishes
 * PurgeOrphanFilesEnabledSuccessfullyEvent. If anything throws, it publishes
 * FailedEnablingPurgeOrphanFilesEvent and then rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.PurgeOrphanFiles;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.PurgeOrphanFiles;

public class EnablePurgeOrphanFilesCommand : ICommand
{
}

public class EnablePurgeOrphanFilesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<EnablePurgeOrphanFilesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, EnablePurgeOrphanFilesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.PurgeOrphanFilesEnabled = true; };

    protected override Func<IEvent> SuccessEvent => () => new PurgeOrphanFilesEnabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedEnablingPurgeOrphanFilesEvent();
}
