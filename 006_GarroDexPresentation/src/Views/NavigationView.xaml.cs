/*
 * Code-behind for a user control whose constructor loads its XAML markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views
{
    public partial class NavigationView : UserControl
    {
        public NavigationView()
        {
            InitializeComponent();
        }
    }
}
