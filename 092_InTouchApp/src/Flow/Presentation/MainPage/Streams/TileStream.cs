/*
 * Public persisted stream of Tiles whose starting state is a new Tiles instance.
 */
using Flow.Reactive.Streams.Persisted;

using InTouch.App.ViewModels.Tile;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class TileStream : PersistedStream<Tiles> {
  public override bool Public =>
    true;

  public override Tiles InitialState =>
    new Tiles();
}
