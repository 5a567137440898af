/*
 * Code-behind for the confirmation and launch page; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ConfirmationAndLaunchView.xaml
    /// </summary>
    public partial class ConfirmationAndLaunchView : UserControl
    {
        public ConfirmationAndLaunchView()
        {
            InitializeComponent();
        }
    }
}
