/*
 * Code-behind that only loads the window's XAML layout.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    public partial class MultiOptionDialogWindow : Window
    {
        public MultiOptionDialogWindow() => this.InitializeComponent();
    }
}
