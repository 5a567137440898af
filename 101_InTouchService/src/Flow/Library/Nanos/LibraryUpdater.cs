/*
 * Refreshes the library catalog on demand: each UpdateLibraryCommand sends a LibraryCatalogQuery
 * through MediatR, and the returned catalog is written into the LibraryUpdates state.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.DTO;
using InTouch.Workflows.Flow.Library.Commands;
using MediatR;
using InTouch.Sqlite.MediatR.Queries;

namespace InTouch.Service.Flow.Library.Nanos
{
    internal class LibraryUpdater : HandlerNano<UpdateLibraryCommand>
    {
        private readonly IMediator _mediatR;

        public override IObservable<System.Reactive.Unit> Connect() =>
            Handle
                .Select(a => a)
                .ConcatSelect(_ => _mediatR.Send(new LibraryCatalogQuery()).ToObservable())
                .Update<LibraryCatalog, LibraryUpdates>(this, (catalog, updates) => { updates.Catalog = catalog; });

        public LibraryUpdater(IMediator mediatR)
        {
            _mediatR = mediatR;
        }
    }
}
