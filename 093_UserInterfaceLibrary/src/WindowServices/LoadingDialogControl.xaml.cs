/*
 * Code-behind that only loads the window's XAML layout.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    public partial class LoadingDialogControl : Window
    {
        public LoadingDialogControl() => this.InitializeComponent();
    }
}
