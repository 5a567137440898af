/*
 * Wraps a whole LibraryCatalog as an ephemeral event and declares the internal events stream that
 * carries it.
 */
using InTouch.DTO;
using Flow.Reactive.Streams.Ephemeral;
namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class LibraryCatalogNotification : StreamData {
        public LibraryCatalogNotification(LibraryCatalog catalog) {
            Catalog = catalog;
        }

        public LibraryCatalog Catalog { get; }
    }

    internal class LibraryCatalogStream : EventsStream<LibraryCatalogNotification> { }
}
