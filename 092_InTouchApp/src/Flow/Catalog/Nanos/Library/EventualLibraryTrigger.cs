/*
 * Polls the library catalog from the catalog client immediately and then every five minutes,
 * resuming on the UI dispatcher. Each result first updates LibraryCatalogErrorData, flagging a
 * load failure when the client returned null. Only non-null catalogs are passed on as a
 * LibraryCatalogNotification.
 */
using Flow.Reactive;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.Client.Clients;
using InTouch.Client.Clients.Catalog;
using InTouch.DTO;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace InTouch.App.Flow.Catalog.Nanos.Library
{
    public class EventualLibraryTrigger : TriggerNano<LibraryCatalog>
    {
        private readonly ICatalogClient _client;

        public EventualLibraryTrigger(IInTouchClientFactory factory) => _client = factory.GenerateCatalogClient();

        protected override int Order => 10;

        /// <summary>
        /// A null catalog sets IsFailedToLoad to true and is then dropped by the Where, so a failed
        /// poll updates the error data without emitting a notification; the next non-null poll sets
        /// the flag back to false.
        /// </summary>
        public override IObservable<Unit> Connect() =>
            Trigger
                .UpdateAnd(
                    notifier: this,
                    action: (LibraryCatalog catalog, LibraryCatalogErrorData streamData) => streamData.IsFailedToLoad = catalog is null)
                .Where(catalog => catalog is not null)
                .Notify(this, (LibraryCatalog catalog) => new LibraryCatalogNotification(catalog));

        protected override IObservable<LibraryCatalog> Trigger =>
           Observable
               .Timer(
                   dueTime: TimeSpan.Zero,
                   period: TimeSpan.FromMinutes(5))
               .ConcatSelect(
                   selector: _ => _client
                       .GetLibraryCatalog()
                           .ToObservable()
                           .ObserveOnUIDispatcher());
    }
}
