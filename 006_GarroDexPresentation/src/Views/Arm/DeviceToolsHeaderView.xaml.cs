using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    /// <summary>
    /// Header shown above a screen: its title and its breadcrumb steps.
    /// </summary>
    public partial class DeviceToolsHeaderView : UserControl
    {
        public DeviceToolsHeaderView()
        {
            InitializeComponent();
        }
    }
}
