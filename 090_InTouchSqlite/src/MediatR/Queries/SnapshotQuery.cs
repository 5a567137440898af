/*
 * Returns the CatalogSnapshot built by ICatalogRepository.GetCatalogSnapshot, through a query that
 * carries no parameters.
 */
using InTouch.DTO;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Catalog;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class SnapshotQuery : IQuery<CatalogSnapshot>
    {
    }

    public class SnapshotQueryHandler : IQueryHandler<SnapshotQuery, CatalogSnapshot>
    {
        private readonly ICatalogRepository _catalogRepository;

        /// <summary>
        /// The snapshot is taken synchronously when Handle runs.
        /// </summary>
        public Task<CatalogSnapshot> Handle(SnapshotQuery request, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_catalogRepository.GetCatalogSnapshot());

        public SnapshotQueryHandler(ICatalogRepository catalogRepository) => _catalogRepository = catalogRepository;
    }
}
