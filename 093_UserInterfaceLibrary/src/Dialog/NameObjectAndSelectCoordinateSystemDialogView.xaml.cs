/*
 * Window for naming an object and choosing a coordinate system. When it has loaded, it puts
 * keyboard focus in the name box so the user can type straight away.
 */
using System.Windows;

using UserInterfaceLibrary.Localisation;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for NameObjectAndSelectCoordinateSystemDialogView.xaml
    /// </summary>
    public partial class NameObjectAndSelectCoordinateSystemDialogView : Window
    {
        public NameObjectAndSelectCoordinateSystemDialogView()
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
