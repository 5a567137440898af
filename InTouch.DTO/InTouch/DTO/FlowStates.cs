using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Json;

namespace InTouch.DTO;

/// <summary>
/// The service's last store catalog, kept as JSON in the flow cache.
/// </summary>
public class CatalogRequest : JsonStreamData
{
    public StoreCatalog Catalog { get; set; } = new();
}

/// <summary>
/// The service's last library catalog.
/// </summary>
public class LibraryUpdates : PersistedStreamData
{
    public LibraryCatalog Catalog { get; set; } = new();
}
