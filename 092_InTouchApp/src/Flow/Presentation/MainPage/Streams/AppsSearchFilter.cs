/*
 * Persisted stream payload carrying a single search string, Name.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class AppsSearchFilter : PersistedStreamData {
  public string Name { get; set; }
}
