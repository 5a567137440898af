/*
 * Copies the search text of each search-filter command into the Name of the shared apps search
 * filter, replacing the previous text.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Streams;

internal class AppsSearchFilterChangedCommandHandler : HandlerNano<MainPage.Commands.AppsSearchFilterChangedCommand>
{
    public override IObservable<Unit> Connect() => Handle
        .Select(command => command).Update<MainPage.Commands.AppsSearchFilterChangedCommand, AppsSearchFilter>(this, (filter, appsFilter) =>
    {
        appsFilter.Name = filter.SearchFilter;
    });
}
