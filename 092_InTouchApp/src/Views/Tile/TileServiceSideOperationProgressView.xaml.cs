/*
 * Code-behind for the tile's service-side operation progress control; its constructor only calls
 * InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views.Tile
{
    public partial class TileServiceSideOperationProgressView : UserControl
    {
        #region Constructors

        public TileServiceSideOperationProgressView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
