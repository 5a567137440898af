/*
 * WPF user control code-behind whose constructor just builds its XAML-declared visuals.
 */
namespace GarroDex.Presentation.EightAxis
{
    public partial class CompensationOverviewView : System.Windows.Controls.UserControl
    {
        public CompensationOverviewView()
        {
            InitializeComponent();
        }
    }
}
