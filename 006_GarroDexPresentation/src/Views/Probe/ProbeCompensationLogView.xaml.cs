using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class ProbeCompensationLogView : UserControl
    {
        public ProbeCompensationLogView()
        {
            InitializeComponent();
        }
    }
}
