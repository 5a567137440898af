/*
 * Code-behind for a user control whose constructor loads its XAML markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Prompts
{
    public partial class PromptsView : UserControl
    {
        public PromptsView()
        {
            InitializeComponent();
        }
    }
}
