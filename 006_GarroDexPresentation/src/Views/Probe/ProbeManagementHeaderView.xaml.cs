using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    /// <summary>
    /// Header shown above a screen: its title and its breadcrumb steps.
    /// </summary>
    public partial class ProbeManagementHeaderView : UserControl
    {
        public ProbeManagementHeaderView()
        {
            InitializeComponent();
        }
    }
}
