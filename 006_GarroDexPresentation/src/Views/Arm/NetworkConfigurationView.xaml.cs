using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class NetworkConfigurationView : UserControl
    {
        public NetworkConfigurationView()
        {
            InitializeComponent();
        }
    }
}
