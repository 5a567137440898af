/*
 * Code-behind for the progress view. Its only work is building the layout defined in XAML.
 */
using System.Windows.Controls;

namespace InTouch.FullUninstallerApp.Views
{
    public partial class UninstallView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Interaction logic for UninstallView.xaml
        /// </summary>
        public UninstallView()
        {
            InitializeComponent();
        }
    }
}
