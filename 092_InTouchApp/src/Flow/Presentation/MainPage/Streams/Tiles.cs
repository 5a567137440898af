/*
 * Table-shaped persisted data parameterized by string and TileViewModel; it adds no members of its
 * own.
 */
using Flow.Reactive.Streams.Persisted.Table;

using InTouch.App.ViewModels.Tile;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

class Tiles : TablePersistedData<string, TileViewModel> {
}
