/*
 * Code-behind that only loads the window's XAML layout.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    public partial class PerpetualProgressDialog : WindowWithoutControls
    {
        public PerpetualProgressDialog() => this.InitializeComponent();
    }
}
