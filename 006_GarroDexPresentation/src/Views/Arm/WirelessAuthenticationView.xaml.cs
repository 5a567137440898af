using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class WirelessAuthenticationView : UserControl
    {
        public WirelessAuthenticationView()
        {
            InitializeComponent();
        }
    }
}
