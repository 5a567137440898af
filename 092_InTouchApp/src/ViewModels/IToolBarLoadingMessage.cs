namespace InTouch.App.ViewModels;

/// <summary>
/// A toolbar notice shown while something is loading; disposed with the toolbar.
/// </summary>
public interface IToolBarLoadingMessage : IToolBarMessage, System.IDisposable
{
}
