using System.Windows.Controls;

namespace GarroDex.Presentation.Server.Views
{
    /// <summary>
    /// The range finder view port: the scanner's position in its range and the scan status.
    /// </summary>
    public partial class RangeViewPortView : UserControl
    {
        public RangeViewPortView()
        {
            InitializeComponent();
        }
    }
}
