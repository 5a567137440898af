/*
 * Code-behind of the hole compensation view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.HoleCompensation
{
    public partial class HoleCompensationView : UserControl
    {
        public HoleCompensationView()
        {
            InitializeComponent();
        }
    }
}
