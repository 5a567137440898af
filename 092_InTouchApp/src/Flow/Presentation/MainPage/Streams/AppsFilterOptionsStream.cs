/*
 * Public persisted stream of AppsFilterOptions whose starting state has FilterOptions set to
 * AppFilterOption.Unknown.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class AppsFilterOptionsStream : PersistedStream<AppsFilterOptions> {
  public override bool Public =>
    true;

  public override AppsFilterOptions InitialState =>
    new AppsFilterOptions() { FilterOptions = AppFilterOption.Unknown };
}
