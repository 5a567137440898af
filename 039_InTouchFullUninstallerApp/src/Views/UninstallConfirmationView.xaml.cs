/*
 * Code-behind for the confirmation view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace InTouch.FullUninstallerApp.Views
{
    public partial class UninstallConfirmationView : System.Windows.Controls.UserControl
    {
        public UninstallConfirmationView()
        {
            InitializeComponent();
        }
    }
}
