using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class DiagnosticTemperatureGraphView : UserControl
    {
        public DiagnosticTemperatureGraphView()
        {
            InitializeComponent();
        }
    }
}
