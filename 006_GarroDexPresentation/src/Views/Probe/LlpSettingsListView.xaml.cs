using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LlpSettingsListView : UserControl
    {
        public LlpSettingsListView()
        {
            InitializeComponent();
        }
    }
}
