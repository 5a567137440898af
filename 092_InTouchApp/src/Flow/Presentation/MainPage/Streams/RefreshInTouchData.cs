/*
 * Persisted payload pairing a refresh icon status with a nullable time of the last successful
 * sync.
 */
using System;

using Flow.Reactive.Streams.Persisted;

using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class RefreshInTouchData : PersistedStreamData {
  public RefreshIconStatus Status { get; set; }
  public DateTimeOffset? LastSuccessfulSyncDate { get; set; }
}
