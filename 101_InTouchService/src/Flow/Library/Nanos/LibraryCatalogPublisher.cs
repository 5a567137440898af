/*
 * Publishes the catalog of each library update to the broadcast host: the query is filtered to
 * updates that are non-null and carry a catalog, and each remaining catalog goes to PublishAsync.
 */
using Flow.Reactive.Services;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;
using System.Reactive.Linq;

namespace InTouch.Service.Flow.Library.Nanos
{
    internal class LibraryCatalogPublisher : QueryNano<LibraryUpdates>
    {
        private readonly IMessagePublisher _client;

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.PerformAction(Query
                .Where(updates => updates?.Catalog != null),
         updates => _client.PublishAsync(updates.Catalog));

        public LibraryCatalogPublisher(IMessagePublisherFactory factory)
        {
            _client = factory.GetOrCreateMessagePublisher(Broadcast.HostName);
        }
    }
}
