/*
 * Code-behind for the wizard view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace InTouch.FullUninstallerApp.Views
{
    public partial class WizardView : System.Windows.Controls.UserControl
    {
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
