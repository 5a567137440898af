
/*
 * Public persisted stream of FlyoutContent, starting from a new instance with both panels null, so
 * HasContent is false.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class FlyoutContentStream : PersistedStream<FlyoutContent> {
  public override bool Public =>
    true;

  public override FlyoutContent InitialState =>
    new FlyoutContent();
}
