using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class WirelessApNetworkConfigView : UserControl
    {
        public WirelessApNetworkConfigView()
        {
            InitializeComponent();
        }
    }
}
