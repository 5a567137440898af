/*
 * Code-behind for the tile buttons control; its constructor only calls InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace InTouch.App.Views.Tile
{
    public partial class TileButtonsView : UserControl
    {
        #region Constructors

        public TileButtonsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
