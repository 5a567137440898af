/*
 * Shared handler for the setting commands. Each subclass supplies a repository write and two event
 * factories. Handle applies the write synchronously and then publishes the success event. Any
 * exception, including one raised while publishing that success event, leads to the fail event
 * being published and the exception being rethrown, so the caller still sees the failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using InTouch.MediatR;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using MediatR;

namespace InTouch.Sqlite.MediatR.Commands.Settings;

public abstract class UpdateSettingCommandHandler<T>(
    IEventsMediator eventsMediatR,
    ISettingsRepository settingsRepository)
    : TestableAsyncRequestHandler<T> where T : ICommand
{
    protected abstract Action<ISettingsRepository, T> UpdateSettingAction { get; }
    protected abstract Func<IEvent> SuccessEvent { get; }
    protected abstract Func<IEvent> FailEvent { get; }
    private readonly IEventsMediator _eventsMediatR = eventsMediatR;
    private readonly ISettingsRepository _settingsRepository = settingsRepository;

    protected override async Task Handle(T payload, CancellationToken cancellationToken)
    {
        try
        {
            UpdateSettingAction.Invoke(_settingsRepository, payload);
            await _eventsMediatR.Publish(SuccessEvent.Invoke(), cancellationToken);
        }
        catch
        {
            await _eventsMediatR.Publish(FailEvent.Invoke(), cancellationToken);
            // A bare throw rethrows the exception with its original stack trace intact.
            throw;
        }
    }
}
