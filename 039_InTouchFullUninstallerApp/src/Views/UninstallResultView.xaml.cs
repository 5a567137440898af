/*
 * Code-behind for the result view. It adds no behavior beyond building the XAML-defined content.
 */
using System.Windows.Controls;

namespace InTouch.FullUninstallerApp.Views
{
    public partial class UninstallResultView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Interaction logic for UninstallResultView.xaml
        /// </summary>
        public UninstallResultView()
        {
            InitializeComponent();
        }
    }
}
