/*
 * Republishes the refresh status to the broadcast host: each RefreshInTouchData from the query is
 * copied into a RefreshInTouchUpdating message and sent with PublishAsync.
 */
using Flow.Reactive.Services;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Service.Flow.Store.Streams;
using System.Reactive.Linq;

namespace InTouch.Service.Flow.Store.Nanos
{
    internal class RefreshInTouchPublisher : QueryNano<RefreshInTouchData>
    {
        private readonly IMessagePublisher _client;

        public RefreshInTouchPublisher(IMessagePublisherFactory factory)
        {
            _client = factory.GetOrCreateMessagePublisher(Broadcast.HostName);
        }

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.PerformAction(Query
                .Select(x =>
                    new RefreshInTouchUpdating
                    {
                        ErrorByEachStep = x.ErrorByEachStep.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                        LastSuccessfulSyncDate = x.LastSuccessfulSyncDate,
                        Status = x.Status
                    }
                )
                .Where(msg => msg != null),
            async msg => await _client.PublishAsync(msg));
    }
}
