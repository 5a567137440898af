/*
 * Code-behind for the tile info display control; it only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views.Tile
{
    public partial class TileInfoDisplayView : UserControl
    {
        public TileInfoDisplayView()
        {
            InitializeComponent();
        }
    }
}
