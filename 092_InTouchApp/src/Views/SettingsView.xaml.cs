/*
 * Code-behind for the settings control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class SettingsView : UserControl
    {
        #region Constructors

        public SettingsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
