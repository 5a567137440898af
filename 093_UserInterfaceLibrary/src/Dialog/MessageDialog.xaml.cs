/*
 * Shows one message in a dialog and closes it when OK is clicked. The text is set after
 * InitializeComponent, which creates txtMessage.
 */
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : WindowWithoutControls
    {
        public MessageDialog(string message)
        {
            InitializeComponent();
            txtMessage.Text = message;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
