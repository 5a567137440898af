/*
 * Window for naming an object. When it has loaded, it focuses the name text box so typing goes
 * straight into it without a click.
 */
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for NameObjectDialogView.xaml
    /// </summary>
    public partial class NameObjectDialogView : WindowWithoutControls
    {
        public NameObjectDialogView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            NameTextBox.Focus();
        }
    }
}
