/*
 * Code-behind for a probe user control; its constructor loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LaserLineV5ProbeView : UserControl
    {
        public LaserLineV5ProbeView()
        {
            InitializeComponent();
        }
    }
}
