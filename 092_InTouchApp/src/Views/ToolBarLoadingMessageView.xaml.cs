/*
 * Code-behind for the toolbar loading message control; its constructor only calls
 * InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class ToolBarLoadingMessageView : UserControl
    {
        #region Constructors

        public ToolBarLoadingMessageView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
