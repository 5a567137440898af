/*
 * Holds a loading dialog's header and message, set once in the constructor, with no change
 * notification.
 */
namespace UserInterfaceLibrary.WindowServices
{
    public class LoadingDialogControlViewModel
    {
        public string Header { get; private set; }
        public string Message { get; private set; }

        public LoadingDialogControlViewModel(string header, string message)
        {
            this.Header = header;
            this.Message = message;
        }
    }
}
