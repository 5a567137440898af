/*
 * Code-behind for the toolbar message control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class ToolBarMessageView : UserControl
    {
        #region Constructors

        public ToolBarMessageView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
