/*
 * WPF user control code-behind whose constructor just builds the XAML-declared interface.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.EightAxis
{
    public partial class CompensationResultsView : UserControl
    {
        public CompensationResultsView()
        {
            InitializeComponent();
        }
    }
}
