/*
 * Code-behind that only loads the window's XAML layout.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    public partial class InformationDialogControl : Window
    {
        public InformationDialogControl() => this.InitializeComponent();
    }
}
