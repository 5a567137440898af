/*
 * Code-behind for the tile progress view. The constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using InTouch.App.ViewModels.Tile;

namespace InTouch.App.Views.Tile
{
    public partial class TileProgressView
    {
        public TileProgressView()
        {
            InitializeComponent();
        }
    }
}
