/*
 * Supplies the header, message, button caption, icon and OK command for a simple message dialog.
 * All values are fixed in the constructor. ButtonText keeps the localised OK string unless usable
 * text is given, and the icon is picked from the message type. The OK command expects the dialog
 * window as its parameter and closes it.
 */
using System.Windows.Input;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.Properties;
using UserInterfaceLibrary.Styles;
using System.Drawing;
using UtilitiesWindows;
using System;

namespace UserInterfaceLibrary.WindowServices
{
    public class InformationDialogControlViewModel : ViewModel
    {
        public string Header { get; private set; }
        public string Message { get; private set; }
        public Bitmap Icon { get; private set; }
        public ICommand OkCommand { get; private set; }
        
        public string ButtonText { get; private set; } = UIStrings.OK;

        public InformationDialogControlViewModel(string header, string message, MessageType messageType, string buttonText = null) : base(false) 
        {
            this.Header = header;
            this.Message = message;
            // Null, empty or whitespace-only text keeps the default OK caption.
            if (!String.IsNullOrWhiteSpace(buttonText))
            {
                this.ButtonText = buttonText;
            }
            // The command parameter must be the Window to close.
            this.OkCommand = new GenericCommand<System.Windows.Window>(w => w.Close());

            this.SetMessageIcon(messageType);
        }

        private void SetMessageIcon(MessageType type)
        {
            switch (type) 
            {
                case MessageType.Information:
                    this.Icon = StyleComponent.InformationIcon; 
                    return;
                case MessageType.Warning:
                    this.Icon = Resources.Alert;
                    return;
                // Error and any other MessageType value not listed above both get the error icon.
                case MessageType.Error:
                default:
                    this.Icon = Resources.Error;
                    return;
            }
        }
    }
}
