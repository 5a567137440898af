/*
 * Code-behind for the catalog loading error control; its constructor only calls
 * InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views
{
    public partial class CatalogLoadingErrorView : UserControl
    {
        #region Constructors

        public CatalogLoadingErrorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
