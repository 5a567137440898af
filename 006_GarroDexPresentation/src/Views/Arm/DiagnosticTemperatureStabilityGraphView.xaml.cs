/*
 * No behaviour of its own: the constructor just builds the control from its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class DiagnosticTemperatureStabilityGraphView : UserControl
    {
        public DiagnosticTemperatureStabilityGraphView()
        {
            InitializeComponent();
        }
    }
}
