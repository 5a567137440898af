/*
 * Minimal window abstraction: settable content plus close, hide and show.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public interface IWindow
    {
        object Content { get; set; }

        void CloseWindow();

        bool HideWindow();

        bool ShowWindow();
    }
}
