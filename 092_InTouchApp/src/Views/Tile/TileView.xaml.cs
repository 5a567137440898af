/*
 * Code-behind for the tile control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views.Tile
{
    public partial class TileView : UserControl
    {
        #region Constructors

        public TileView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
