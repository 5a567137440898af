/*
 * Carries the typed app search text; its handler copies it into the Name of the apps search filter
 * stream.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Commands;

using global::Flow.Reactive.Streams.Ephemeral.Commands;

internal class AppsSearchFilterChangedCommand : Command
{
    public string SearchFilter { get; }

    public AppsSearchFilterChangedCommand(string searchFilter)
    {
        SearchFilter = searchFilter;
    }
}
