/*
 * Persisted, public flag recording whether the library catalog failed to load; it starts false
 * through a fresh default instance.
 */
using Flow.Reactive.Streams.Persisted;
namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class LibraryCatalogErrorData : PersistedStreamData {
        public bool IsFailedToLoad { get; set; }
    }

    internal class LibraryCatalogErrorStream : PersistedStream<LibraryCatalogErrorData> {
        public override bool Public { get; } = true;
        public override LibraryCatalogErrorData InitialState { get; } = new();
    }
}
