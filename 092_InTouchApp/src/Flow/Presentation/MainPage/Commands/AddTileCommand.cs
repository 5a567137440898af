/*
 * Carries a tile view model through the command stream to the handler that stores it in the tile
 * collection under its Name.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Commands;

using global::Flow.Reactive.Streams.Ephemeral.Commands;
using ViewModels.Tile;

internal class AddTileCommand : Command
{
    public override bool Trace => true;

    public TileViewModel ViewModel { get; set; }

    public AddTileCommand(TileViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
