/*
 * Shows a window as a dialog.
 */
namespace UserInterfaceLibrary.WindowServices
{
    public interface IWindowDialogService
    {
        void ShowDialog();
    }
}
