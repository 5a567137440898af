/*
 * Implements IShellView on the main window, so the view model can set the message and status text
 * blocks and show an information dialog owned by this window.
 */
using GarroDexClearProbesList.Properties;
using System.Windows;

namespace GarroDexClearProbesList
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window, IShellView
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ShellView()
        {
            InitializeComponent();
        }

        public void ShowMessage(string message)
        {
            MessageTextBlock.Text = message;
        }

        public void ShowMessageDialog(string message)
        {
            // Passing this as owner makes the dialog modal to the shell window.
            MessageBox.Show(this, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowStatusMessage(string message)
        {
            StatusMessageTextBlock.Text = message;
        }
    }
}
