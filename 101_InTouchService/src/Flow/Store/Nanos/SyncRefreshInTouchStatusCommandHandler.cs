/*
 * Publishes the current refresh status on request: each SyncRefreshInTouchStatusCommand is paired
 * with the RefreshInTouchData state, copied into a RefreshInTouchUpdating message and sent to the
 * broadcast host. It builds the same message as RefreshInTouchPublisher, so the field mappings in
 * both classes must be changed together.
 */
using Flow.Reactive.Services;
using InTouch.Workflows.Flow.Library.Commands;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.IPC.Common;
using InTouch.DTO;
using InTouch.Service.Flow.Store.Streams;
using System.Reactive.Linq;

namespace InTouch.Service.Flow.Store.Nanos
{
    internal class SyncRefreshInTouchStatusCommandHandler : HandlerNano<SyncRefreshInTouchStatusCommand>
    {
        private readonly IMessagePublisher _client;

        public SyncRefreshInTouchStatusCommandHandler(IMessagePublisherFactory factory)
        {
            _client = factory.GetOrCreateMessagePublisher(Broadcast.HostName);
        }

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.PerformAction(Handle
                .AndQuery<SyncRefreshInTouchStatusCommand, RefreshInTouchData>(this)
                .Select(tuple =>
                    new RefreshInTouchUpdating
                    {
                        ErrorByEachStep = tuple.Item2.ErrorByEachStep.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                        LastSuccessfulSyncDate = tuple.Item2.LastSuccessfulSyncDate,
                        Status = tuple.Item2.Status
                    }
                )
                .Where(msg => msg != null),
            async msg => await _client.PublishAsync(msg));
    }

}
