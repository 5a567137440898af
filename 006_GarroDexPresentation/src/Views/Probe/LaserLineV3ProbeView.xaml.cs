/*
 * Code-behind for a probe user control; its constructor loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LaserLineV3ProbeView : UserControl
    {
        public LaserLineV3ProbeView()
        {
            InitializeComponent();
        }
    }
}
