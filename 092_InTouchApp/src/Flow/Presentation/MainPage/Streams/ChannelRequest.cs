/*
 * Event payload wrapping a ChangeChannelCommand; App and SelectGDPR read through to the stored
 * command on each access instead of being captured at construction.
 */
using Flow.Reactive.Streams.Ephemeral;

using InTouch.App.Flow.Presentation.MainPage.Commands;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class ChannelRequest : StreamData {
  readonly ChangeChannelCommand _cmd;

  public string App =>
    _cmd.App;

  public bool SelectGDPR =>
    _cmd.SelectGDPR;

  public ChannelRequest(ChangeChannelCommand cmd) {
    _cmd = cmd;
  }
}
