/*
 * Application shell contract adding window state and info panel control, plus a read-only reactive
 * visibility flag for a blocking prompt.
 */
using Reactive.Bindings;

namespace InTouch.App
{
    public interface IShell : VELNONOR.Shell.IShell
    {
        bool IsWindowOpened { get; }

        void OpenWindow();

        void ToggleInfoPanel();
    }

    public interface IBlockingMessagePrompt
    {
        ReadOnlyReactiveProperty<bool> IsVisible { get; }
    }
}
