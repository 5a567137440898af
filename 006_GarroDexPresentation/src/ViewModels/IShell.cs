namespace GarroDex.Presentation.ViewModels
{
    /// <summary>
    /// The window the arm dialogs are shown in (MainViewModel); the host resolves it.
    /// </summary>
    public interface IShell
    {
    }
}
