/*
 * No behaviour of its own: the constructor just builds the control from its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Calibration
{
    public partial class LlpPlaneCalibrationView : UserControl
    {
        public LlpPlaneCalibrationView()
        {
            InitializeComponent();
        }
    }
}
