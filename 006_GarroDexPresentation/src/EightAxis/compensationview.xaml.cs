/*
 * Code-behind for a WPF user control; construction only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.EightAxis
{
    public partial class CompensationView : UserControl
    {
        public CompensationView()
        {
            InitializeComponent();
        }
    }
}
