using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class HardwareConfigurationView : UserControl
    {
        public HardwareConfigurationView()
        {
            InitializeComponent();
        }
    }
}
