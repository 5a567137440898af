/*
 * No behaviour here: the constructor only builds the control from its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Calibration
{
    public partial class SphereCalibrationView : UserControl
    {
        public SphereCalibrationView()
        {
            InitializeComponent();
        }
    }
}
