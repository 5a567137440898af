/*
 * Code-behind for a user control; its constructor loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views
{
    public partial class DialogManagerView : UserControl
    {
        public DialogManagerView()
        {
            InitializeComponent();
        }
    }
}
