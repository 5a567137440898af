/*
 * Public events stream through which UpdateBuildVersionRequest items are published.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class UpdateBuildVersionRequests : EventsStream<UpdateBuildVersionRequest> {
  public override bool Public =>
    true;
}
