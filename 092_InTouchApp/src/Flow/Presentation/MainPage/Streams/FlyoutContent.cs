using Flow.Reactive.Streams.Persisted;

using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class FlyoutContent : PersistedStreamData {
  public SettingsViewModel Settings { get; set; }
  public SystemStatusViewModel Status { get; set; }

  /// <summary>
  /// True when either panel is set; Reset clears both, closing the flyout.
  /// </summary>
  public bool HasContent =>
    Settings != null || Status != null;

  public void Reset() {
    Settings = null;
    Status = null;
  }
}
