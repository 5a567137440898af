/*
 * Starts automatic updates when an enable event arrives and awaits their stop when a disable event
 * arrives.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Events.Settings.AutoUpdates;
using InTouch.Workflows.Services.Update;

namespace InTouch.Workflows.MediatR.EventHandlers.AutoUpdates;

public class UpdateSettingsListener : IEventHandler<UpdatesEnabledSuccessfullyEvent>,
                                      IEventHandler<UpdatesDisabledSuccessfullyEvent>
{
    private readonly IAutomaticUpdatesManager _automaticUpdatesManager;

    public UpdateSettingsListener(IAutomaticUpdatesManager automaticUpdatesManager)
    {
        _automaticUpdatesManager = automaticUpdatesManager;
    }

    public async Task Handle(UpdatesEnabledSuccessfullyEvent notification, CancellationToken cancellationToken)
    {
        _automaticUpdatesManager.StartUpdates();

        // StartUpdates is not awaited, so this await only keeps the method async and returns at
        // once.
        await Task.CompletedTask;
    }

    public async Task Handle(UpdatesDisabledSuccessfullyEvent notification, CancellationToken cancellationToken)
    {
        await _automaticUpdatesManager.StopUpdates();
    }
}
