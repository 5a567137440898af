/*
 * Public persisted stream of AppsSearchFilter whose starting state has an empty Name rather than
 * null.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class AppsSearchFilterStream : PersistedStream<AppsSearchFilter> {
  public override bool Public =>
    true;

  public override AppsSearchFilter InitialState =>
    new AppsSearchFilter() { Name = string.Empty };
}
