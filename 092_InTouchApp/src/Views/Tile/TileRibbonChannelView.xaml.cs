/*
 * Code-behind that only loads the XAML layout for the tile ribbon channel view.
 */
using System.Windows.Controls;

namespace InTouch.App.Views.Tile
{
    public partial class TileRibbonChannelView
    {
        public TileRibbonChannelView()
        {
            InitializeComponent();
        }
    }
}
