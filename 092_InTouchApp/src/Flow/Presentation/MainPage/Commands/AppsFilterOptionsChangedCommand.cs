/*
 * Carries the newly chosen app filter option to its handler, which saves it to user settings and
 * writes it into the apps filter stream.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Commands;

using global::Flow.Reactive.Streams.Ephemeral.Commands;
using Streams;

internal class AppsFilterOptionsChangedCommand : Command
{
    public AppFilterOption FilterOptions { get; }

    public AppsFilterOptionsChangedCommand(AppFilterOption filterOptions)
    {
        FilterOptions = filterOptions;
    }
}
