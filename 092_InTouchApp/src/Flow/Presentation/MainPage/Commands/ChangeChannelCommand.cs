/*
 * Carries an app name and a GDPR selection flag; its handler wraps the whole command in a
 * ChannelRequest notification.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Commands;

using global::Flow.Reactive.Streams.Ephemeral.Commands;

internal class ChangeChannelCommand : Command
{
    public override bool Trace => true;

    public string App { get; }

    public bool SelectGDPR { get; }

    public ChangeChannelCommand(string app, bool selectGDPR)
    {
        App = app;
        SelectGDPR = selectGDPR;
    }
}
