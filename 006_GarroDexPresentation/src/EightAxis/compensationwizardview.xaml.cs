/*
 * WPF user control whose constructor only calls InitializeComponent to load its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.EightAxis
{
    public partial class CompensationWizardView : UserControl
    {
        public CompensationWizardView()
        {
            InitializeComponent();
        }
    }
}
