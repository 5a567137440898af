/*
 * Takes the view model out of each add-tile command and stores it in the shared tile collection
 * through UpdateOrInsert, keyed by the view model's Name. The remove handler uses the same
 * collection and looks tiles up by a plain string key.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Streams;
using Unit = System.Reactive.Unit;

internal class AddTileCommandHandler : HandlerNano<MainPage.Commands.AddTileCommand>
{
    public override IObservable<Unit> Connect() => Handle.Select(tile => tile.ViewModel).Update<ViewModels.Tile.TileViewModel, Tiles>(
        this,
        (viewModel, tiles) =>
        {
            tiles.UpdateOrInsert(viewModel.Name, viewModel);
        });
}
