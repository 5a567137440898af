/*
 * Removes a tile from the shared tile collection using the command's App string as the key. The
 * add handler keys tiles by the view model's Name, so removal finds only a tile whose Name equals
 * that string.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using MainPage.Commands;
using global::Flow.Reactive.Services;
using Streams;

internal class RemoveTileCommandHandler : HandlerNano<RemoveTileCommand>
{
    public override IObservable<Unit> Connect() => Handle.Select(tile => tile.App).Update<string, Tiles>(
        this,
        (app, tiles) =>
        {
            tiles.Remove(app);
        });
}
