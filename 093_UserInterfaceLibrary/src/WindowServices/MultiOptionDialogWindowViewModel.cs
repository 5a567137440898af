/*
 * Carries the header, message and labelled actions of a dialog that offers several choices. The
 * params array is stored as ButtonList in the order given. Calling without actions gives an empty
 * array.
 */
using System.Collections.Generic;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.WindowServices
{
    public class MultiOptionDialogWindowViewModel : ViewModel
    {
        public IEnumerable<ActionWithLabel> ButtonList { get; set; }

        public string Message { get; set; }
        public string Header { get; set; }

        public MultiOptionDialogWindowViewModel(string header, string message, params ActionWithLabel[] actions) : base(false)
        {
            this.ButtonList = actions;
            this.Header = header;
            this.Message = message;
        }
    }
}
