/*
 * Public events stream through which ChannelRequest items are published.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class ChannelSelectionRequests : EventsStream<ChannelRequest> {
  public override bool Public =>
    true;
}
