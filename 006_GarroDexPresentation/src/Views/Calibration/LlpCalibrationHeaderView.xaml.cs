using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Calibration
{
    /// <summary>
    /// Header shown above a screen: its title and its breadcrumb steps.
    /// </summary>
    public partial class LlpCalibrationHeaderView : UserControl
    {
        public LlpCalibrationHeaderView()
        {
            InitializeComponent();
        }
    }
}
