
/*
 * Public persisted stream of RefreshInTouchData starting at Status Unchecked, with
 * LastSuccessfulSyncDate null because default for a nullable DateTimeOffset is null.
 */
using Flow.Reactive.Streams.Persisted;

using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class RefreshInTouchStream : PersistedStream<RefreshInTouchData> {
  public override bool Public =>
    true;

  public override RefreshInTouchData InitialState =>
    new RefreshInTouchData { Status = RefreshIconStatus.Unchecked, LastSuccessfulSyncDate = default };
}
