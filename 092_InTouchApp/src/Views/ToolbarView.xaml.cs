/*
 * Code-behind for the toolbar control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class ToolbarView : UserControl
    {
        #region Constructors

        public ToolbarView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
