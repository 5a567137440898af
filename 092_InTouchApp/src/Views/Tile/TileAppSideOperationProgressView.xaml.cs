/*
 * Code-behind for the tile's app-side operation progress control; its constructor only calls
 * InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views.Tile
{
    public partial class TileAppSideOperationProgressView : UserControl
    {
        #region Constructors

        public TileAppSideOperationProgressView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
