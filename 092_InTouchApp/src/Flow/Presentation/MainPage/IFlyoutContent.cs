namespace InTouch.App.Flow.Presentation.MainPage;

/// <summary>
/// A view model shown in the main window's flyout (the settings or the system status panel).
/// </summary>
public interface IFlyoutContent
{
}
