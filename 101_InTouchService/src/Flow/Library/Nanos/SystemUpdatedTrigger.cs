/*
 * Turns incoming SystemUpdated messages into UpdateLibraryCommand sends. The message aggregator
 * calls Read, which pushes each message into a subject. Trigger exposes that subject, and Connect
 * maps every message to a new command. The constructor subscribes to the aggregator, and Dispose
 * undoes it.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Flow.Reactive.Services;
using Flow.Reactive.Services.Message;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using InTouch.Workflows.Flow.Library.Commands;

namespace InTouch.Service.Flow.Library.Nanos
{
    internal class SystemUpdatedTrigger : TriggerNano<SystemUpdated>, IDisposable, IReadMessage<SystemUpdated>
    {
        private readonly SubjectBase<SystemUpdated> _subject = new Subject<SystemUpdated>();
        private readonly IMessageAggregator _messageAggregator;

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.SendCommand(Trigger, this, _ => new UpdateLibraryCommand());

        public void Read(SystemUpdated message) =>
            _subject.OnNext(message);

        public SystemUpdatedTrigger(IMessageAggregator messageAggregator)
        {
            _messageAggregator = messageAggregator;
            // Wait blocks construction until the subscription task completes, and a faulted task
            // surfaces here as an exception.
            messageAggregator.SubscribeAsync(this).Wait();
        }

        public void Dispose()
        {
            _messageAggregator?.UnsubscribeAsync(this).Wait();
            _messageAggregator?.Dispose();
        }

        protected override IObservable<SystemUpdated> Trigger => _subject;
    }
}
