/*
 * Code-behind for a user control whose constructor loads its XAML markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class ProbeView : UserControl
    {
        public ProbeView()
        {
            InitializeComponent();
        }
    }
}
