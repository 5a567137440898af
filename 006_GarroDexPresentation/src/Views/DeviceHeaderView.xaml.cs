using System.Windows.Controls;

namespace GarroDex.Presentation.Views
{
    /// <summary>
    /// Header shown above a screen: its title and its breadcrumb steps.
    /// </summary>
    public partial class DeviceHeaderView : UserControl
    {
        public DeviceHeaderView()
        {
            InitializeComponent();
        }
    }
}
