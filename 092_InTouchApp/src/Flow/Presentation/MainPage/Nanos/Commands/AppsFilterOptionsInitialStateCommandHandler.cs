/*
 * Seeds the shared apps filter stream once, from the option saved in user settings, without
 * waiting for any command.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Services.Shell.Settings;
using Streams;
using Unit = System.Reactive.Unit;

internal class AppsFilterOptionsInitialStateCommandHandler : TriggerNano<Unit>
{
    private readonly IUserSettings _userSettings;

    public AppsFilterOptionsInitialStateCommandHandler(IUserSettings userSettings)
    {
        _userSettings = userSettings;
    }

    /// <summary>
    /// Return emits one value and completes, so the update below runs once for each subscription to
    /// Connect.
    /// </summary>
    protected override IObservable<Unit> Trigger => Observable.Return(Unit.Default);

    public override IObservable<Unit> Connect() =>
        Trigger.Update<Unit, AppsFilterOptions>(this,
            (filter, appsFilter) =>
            {
                // The first saved option wins; when no options list is saved at all, the
                // null-conditional yields null and the filter falls back to All.
                appsFilter.FilterOptions = _userSettings.FilterOptions?.FirstOrDefault()
                    ?? AppFilterOption.All;
            });
}
