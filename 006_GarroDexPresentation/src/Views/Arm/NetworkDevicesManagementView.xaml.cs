using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class NetworkDevicesManagementView : UserControl
    {
        public NetworkDevicesManagementView()
        {
            InitializeComponent();
        }
    }
}
