/*
 * Polls the store catalog immediately and then every five minutes, and publishes each non-null
 * result as a StoreCatalogNotification, the same notification the queue trigger emits. Unlike the
 * library trigger, a null catalog is filtered out and no failure flag is recorded.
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

namespace InTouch.App.Flow.Catalog.Nanos.Store
{
    internal class EventualStoreTrigger : TriggerNano<StoreCatalog>
    {
        private readonly ICatalogClient _client;

        public EventualStoreTrigger(IInTouchClientFactory factory) => _client = factory.GenerateCatalogClient();

        public override IObservable<Unit> Connect() =>
            Trigger.Notify(this, (StoreCatalog catalog) => new StoreCatalogNotification(catalog));


        /// <summary>
        /// Each timer tick moves to the UI dispatcher before the client request starts, and the
        /// request's result is marshalled back there again.
        /// </summary>
        protected override IObservable<StoreCatalog> Trigger =>
           Observable
               .Timer(
                   dueTime: TimeSpan.Zero,
                   period: TimeSpan.FromMinutes(5))
               .ObserveOnUIDispatcher()
               .ConcatSelect(
                   selector: _ => _client
                       .GetStoreCatalog()
                           .ToObservable()
                           .ObserveOnUIDispatcher())
               .Where(catalog => catalog is not null);
    }
}
