/*
 * Code-behind that only loads the XAML-defined user control.
 */
using System.Windows.Controls;

namespace InTouch.App.Views
{
    public partial class BlockingMessageView : UserControl
    {
        public BlockingMessageView()
        {
            InitializeComponent();
        }
    }
}
