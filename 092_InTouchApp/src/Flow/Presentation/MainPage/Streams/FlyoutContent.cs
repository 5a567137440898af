using Flow.Reactive.Streams.Persisted;

using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class FlyoutContent : PersistedStreamData {
  public SettingsViewModel Settings { get; set; }
  public SystemStatusViewModel Status { get; set; }

  /// <summary>
  /// True when either panel is set; Reset clears both, closing the flyout.
  /// </summary>
  /// <summary>
  /// The open panel, whichever it is; setting it replaces the open one, null closes the flyout.
  /// </summary>
  public IFlyoutContent Content {
    get => (IFlyoutContent)Settings ?? Status;
    set {
      Reset();
      Settings = value as SettingsViewModel;
      Status = value as SystemStatusViewModel;
    }
  }

  public bool HasContent =>
    Settings != null || Status != null;

  public void Reset() {
    Settings = null;
    Status = null;
  }
}
