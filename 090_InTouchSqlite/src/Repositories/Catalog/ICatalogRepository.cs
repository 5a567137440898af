/*
 * Reads the catalog synchronously, as a snapshot or library catalog.
 */
using InTouch.DTO;

namespace InTouch.Sqlite.Repositories.Catalog;

public interface ICatalogRepository
{
    CatalogSnapshot GetCatalogSnapshot();
    LibraryCatalog GetLibraryCatalog();
}
