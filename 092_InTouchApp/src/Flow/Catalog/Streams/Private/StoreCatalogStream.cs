/*
 * Declares a public events stream that carries a whole StoreCatalog per notification.
 */
using Flow.Reactive.Streams.Ephemeral;
using InTouch.DTO;
namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class StoreCatalogStream : EventsStream<StoreCatalogNotification> { }
    public class StoreCatalogNotification : StreamData {
        public StoreCatalogNotification(StoreCatalog catalog) {
            Catalog = catalog;
        }

        public StoreCatalog Catalog { get; }
    }
}
