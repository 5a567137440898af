using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for MessagesAndButtonsDialog.xaml
    /// </summary>
    public partial class MessagesAndButtonsDialog : Window
    {
        /// <summary>
        /// Header, buttons and messages come from a MessagesAndButtonsDialogViewModel supplied as
        /// the DataContext.
        /// </summary>
        public MessagesAndButtonsDialog()
        {
            InitializeComponent();
        }
    }
}
