/*
 * No behaviour here: the constructor only builds the control from its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Calibration
{
    public partial class ArmCalibrationView : UserControl
    {
        public ArmCalibrationView()
        {
            InitializeComponent();
        }
    }
}
