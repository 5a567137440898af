/*
 * Code-behind for the system status control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class SystemStatusView : UserControl
    {
        #region Constructors

        public SystemStatusView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
