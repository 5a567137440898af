using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class ProbeManagementView : UserControl
    {
        public ProbeManagementView()
        {
            InitializeComponent();
        }
    }
}
