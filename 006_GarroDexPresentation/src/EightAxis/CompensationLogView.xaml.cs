/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
namespace GarroDex.Presentation.EightAxis
{
    public partial class CompensationLogView : System.Windows.Controls.UserControl
    {
        public CompensationLogView()
        {
            InitializeComponent();
        }
    }
}
