/*
 * Receives store catalogs pushed over the message bus and republishes them on the UI dispatcher as
 * StoreCatalogNotification.
 */
using Flow.Reactive;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.DTO;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive;
using System.Reactive.Subjects;

namespace InTouch.App.Flow.Catalog.Nanos.Store
{
    internal class StoreQueueTrigger : TriggerNano<StoreCatalog>, IReadMessage<StoreCatalog>
    {
        private SubjectBase<StoreCatalog> CatalogPublisher { get; } = new Subject<StoreCatalog>();

        /// <summary>
        /// Wait blocks the constructor until the bus subscription task completes.
        /// </summary>
        public StoreQueueTrigger(IMessageAggregator bus) => bus.SubscribeAsync(this).Wait();

        protected override int Order => 9;

        public override IObservable<Unit> Connect() =>
            Trigger
                .ObserveOnUIDispatcher()
                .Notify(this, (StoreCatalog catalog) => new StoreCatalogNotification(catalog));


        protected override IObservable<StoreCatalog> Trigger =>
            CatalogPublisher;

        /// <summary>
        /// A plain Subject keeps no history, so catalogs read before Connect's pipeline is
        /// subscribed are not replayed.
        /// </summary>
        public void Read(StoreCatalog message) => CatalogPublisher.OnNext(message);
    }
}
