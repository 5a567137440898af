/*
 * Plain holder of one AppFilterOption; unlike AppsFilterOptions it does not derive from
 * PersistedStreamData.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

public class UserFilterOptions
{
  public AppFilterOption FilterOptions { get; set; }
}
