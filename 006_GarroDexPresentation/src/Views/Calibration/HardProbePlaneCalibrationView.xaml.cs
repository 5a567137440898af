/*
 * Code-behind without logic of its own: the constructor only loads the control's markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Calibration
{
    public partial class HardProbePlaneCalibrationView : UserControl
    {
        public HardProbePlaneCalibrationView()
        {
            InitializeComponent();
        }
    }
}
