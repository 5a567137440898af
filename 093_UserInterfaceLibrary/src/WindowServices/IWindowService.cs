/*
 * Adds Show and Close to the dialog-showing service.
 */
namespace UserInterfaceLibrary.WindowServices
{
    public interface IWindowService : IWindowDialogService
    {
        void Show();

        void Close();
    }
}
