/*
 * Returns the LibraryCatalog built by ICatalogRepository.GetLibraryCatalog, through a query that
 * carries no parameters.
 */
using InTouch.DTO;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Catalog;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class LibraryCatalogQuery : IQuery<LibraryCatalog>
    {
    }

    public class LibraryCatalogQueryHandler : IQueryHandler<LibraryCatalogQuery, LibraryCatalog>
    {
        private readonly ICatalogRepository _catalogRepository;

        public LibraryCatalogQueryHandler(ICatalogRepository catalogRepository) => _catalogRepository = catalogRepository;

        /// <summary>
        /// The catalog is fetched synchronously before the task is created.
        /// </summary>
        public Task<LibraryCatalog> Handle(LibraryCatalogQuery request, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_catalogRepository.GetLibraryCatalog());
    }
}
