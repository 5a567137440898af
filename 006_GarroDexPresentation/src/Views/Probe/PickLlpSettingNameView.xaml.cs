/*
 * Code-behind for a probe user control; its constructor loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class PickLlpSettingNameView : UserControl
    {
        public PickLlpSettingNameView()
        {
            InitializeComponent();
        }
    }
}
