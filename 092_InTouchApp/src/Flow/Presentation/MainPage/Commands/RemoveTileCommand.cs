/*
 * Command naming one app, with Trace turned on for it.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Presentation.MainPage.Commands;

internal class RemoveTileCommand : Command
{
    public string App { get; set; }

    public override bool Trace => true;

    public RemoveTileCommand(string app)
    {
        App = app;
    }
}
