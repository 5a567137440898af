/*
 * Handles each filter option change in two steps, in this order. It first saves the option to user
 * settings through the Do side effect. It then writes the same option into the shared apps filter
 * stream.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.Generic;
using MainPage.Commands;
using global::Flow.Reactive.Services;
using Services.Shell.Settings;
using Streams;

internal class AppsFilterOptionsChangedCommandHandler : HandlerNano<AppsFilterOptionsChangedCommand>
{
    private readonly IUserSettings _userSettings;

    public AppsFilterOptionsChangedCommandHandler(IUserSettings userSettings)
    {
        _userSettings = userSettings;
    }

    public override IObservable<Unit> Connect() =>
        Handle
            .Select(command => command)
            .Do(filter => _userSettings.FilterOptions = new List<AppFilterOption> { filter.FilterOptions })
            .Update<AppsFilterOptionsChangedCommand, AppsFilterOptions>(this, (filter, appsFilter) =>
            {
                appsFilter.FilterOptions = filter.FilterOptions;
            });
}
