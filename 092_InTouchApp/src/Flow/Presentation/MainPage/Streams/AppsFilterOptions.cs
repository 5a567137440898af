/*
 * Persisted stream payload carrying one AppFilterOption value as FilterOptions.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class AppsFilterOptions : PersistedStreamData {
  public AppFilterOption FilterOptions { get; set; }
}
