/*
 * Receives LibraryCatalog messages from the IPC bus and moves them onto the UI dispatcher. It
 * republishes each one as the LibraryCatalogNotification that the library listener nanos consume.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Reactive.Bindings.Extensions;
using InTouch.App.Flow.Catalog.Streams.Private;
using MessageBus = InTouch.IPC.Subscriber.Messaging.IMessageAggregator;
using Flow.Reactive.Services;
using InTouch.DTO;
using InTouch.IPC.Subscriber.Messaging.Messages;


namespace InTouch.App.Flow.Catalog.Nanos.Library
{
    public class LibraryQueueTrigger : TriggerNano<LibraryCatalog>, IReadMessage<LibraryCatalog>
    {
        protected override int Order => 10;

        public LibraryQueueTrigger(MessageBus bus)
        {
            // Wait blocks the constructor until the bus subscription task completes.
            bus.SubscribeAsync(this).Wait();
        }

        public override IObservable<Unit> Connect() =>
            Trigger
                .Notify(this, catalog => new LibraryCatalogNotification(catalog));

        protected override IObservable<LibraryCatalog> Trigger => CatalogPublisher.ObserveOnUIDispatcher();

        /// <summary>
        /// A plain Subject keeps no history, so catalogs read before Trigger has a subscriber are
        /// dropped.
        /// </summary>
        private SubjectBase<LibraryCatalog> CatalogPublisher { get; } = new Subject<LibraryCatalog>();

        public void Read(LibraryCatalog message) => CatalogPublisher.OnNext(message);
    }
}
