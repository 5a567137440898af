using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LaserLineV6ProbeView : UserControl
    {
        public LaserLineV6ProbeView()
        {
            InitializeComponent();
        }
    }
}
