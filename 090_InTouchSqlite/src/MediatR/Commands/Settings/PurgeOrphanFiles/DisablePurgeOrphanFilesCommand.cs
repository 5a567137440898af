/*
 * Turns purging of orphan files off by setting the repository's PurgeOrphanFilesEnabled flag to
 * false; the command carries no data. The shared base handler applies the write and publishes
 * PurgeOrphanFilesDisabledSuccessfullyEvent. If anything throws, it publishes
 * FailedDisablingPurgeOrphanFilesEvent and then rethrows.
 */
using System;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.PurgeOrphanFiles;
using InTouch.Sqlite.Repositories.Settings;

namespace InTouch.Sqlite.MediatR.Commands.Settings.PurgeOrphanFiles;

public class DisablePurgeOrphanFilesCommand : ICommand
{
}

public class DisablePurgeOrphanFilesCommandHandler(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : UpdateSettingCommandHandler<DisablePurgeOrphanFilesCommand>(eventsMediatR, settingsRepository)
{
    protected override Action<ISettingsRepository, DisablePurgeOrphanFilesCommand> UpdateSettingAction =>
        (settingsRepo, _) => { settingsRepo.PurgeOrphanFilesEnabled = false; };

    protected override Func<IEvent> SuccessEvent => () => new PurgeOrphanFilesDisabledSuccessfullyEvent();
    protected override Func<IEvent> FailEvent => () => new FailedDisablingPurgeOrphanFilesEvent();
}
