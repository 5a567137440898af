/*
 * Publishes the catalog of each CatalogRequest to the broadcast host. Null requests and requests
 * without a catalog are filtered out before PublishAsync.
 */
using Flow.Reactive.Services;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;
using System.Reactive.Linq;


namespace InTouch.Service.Flow.Store.Nanos
{
    internal class StoreCatalogPublisher : QueryNano<CatalogRequest>
    {
        private readonly IMessagePublisher _client;

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.PerformAction(Query
                               .Where(request => request?.Catalog != null),
                          async request => await _client.PublishAsync(request.Catalog));

        public StoreCatalogPublisher(IMessagePublisherFactory factory)
        {
            // The publisher is fetched once here and reused for every catalog the query produces.
            _client = factory.GetOrCreateMessagePublisher(Broadcast.HostName);
        }
    }
}
