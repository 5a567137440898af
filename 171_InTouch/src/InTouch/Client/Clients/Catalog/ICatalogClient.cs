/*
 * Contract for reading local catalog state, snapshots, store and library catalogs, per-application
 * channels and staged applications.
 */
using InTouch.DTO;

namespace InTouch.Client.Clients.Catalog;

public interface ICatalogClient
{
    Task<LocalCatalogState> GetCatalogLocalState();

    Task<CatalogSnapshot> GetCatalogSnapshot();

    Task<string> GetApplicationChannel(string application);

    Task<StoreCatalog> GetStoreCatalog();

    Task<LibraryCatalog> GetLibraryCatalog();

    Task<IReadOnlyCollection<string>> GetStagedApplications();
}
