/*
 * Keyed table of App entries by name, persisted through a public stream that starts empty.
 */
using InTouch.DTO;
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Table;

namespace InTouch.App.Flow.Catalog.Streams {
    public class Catalog : TablePersistedData<string, App> {
        /// <summary>
        /// Inserts a blank App on first use, so callers get an entry back even for an unknown name.
        /// </summary>
        public App Ensure(string app) {
            if (!ContainsKey(app)) {
                UpdateOrInsert(app, new App(app));
            }

            return GetData(app);
        }
    }

    public class CatalogStream : PersistedStream<Catalog> {
        public override bool Public => true;
        public override Catalog InitialState => new();
    }
}
