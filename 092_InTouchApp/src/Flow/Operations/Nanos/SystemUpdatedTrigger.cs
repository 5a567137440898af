/*
 * Receives SystemUpdated messages from the IPC message aggregator and pushes them into a subject
 * that serves as this nano's trigger. When a message's version equals the version this app reads
 * for itself, the newest OnGoing report under "InTouch" in the service-side history is marked
 * Finished.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Streams;
using InTouch.Conventions;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;

namespace InTouch.App.Flow.Operations.Nanos
{
	internal class SystemUpdatedTrigger : TriggerNano<SystemUpdated>, IReadMessage<SystemUpdated>
	{
		private readonly SubjectBase<SystemUpdated> _subject = new Subject<SystemUpdated>();

		protected override IObservable<SystemUpdated> Trigger => _subject;

		public SystemUpdatedTrigger(IMessageAggregator aggregator)
		{
			// Blocks until the aggregator subscription completes, so this instance is registered
			// to receive messages before the constructor returns.
			aggregator.SubscribeAsync(this).Wait();
		}

		public override IObservable<Unit> Connect()
		{
			return Trigger.Update<SystemUpdated, ServiceSideOperationsHistory>(this, (updated, history) =>
			{
				string appVersion = VersionParser.GetVersionFromAppPathOrFileInfo();

				// A message reporting any other version leaves the history untouched, and the
				// self-update operation stays OnGoing.
				if (updated.Version != appVersion)
				{
					return;
				}

				var operations = history.Ensure("InTouch");
				// Only the most recent OnGoing report is closed. If none exists, nothing is
				// written.
				var operation = operations.LastOrDefault(r => r.Status == ServiceSideOperationStatus.OnGoing);
				if (operation == null)
				{
					return;
				}

				operation.Status = ServiceSideOperationStatus.Finished;
				history.Update(operation.Name, operations);
			});
		}

		/// <summary>
		/// Called with each SystemUpdated message and forwards it to the subject, which feeds
		/// Connect's pipeline.
		/// </summary>
		public void Read(SystemUpdated message)
		{
			_subject.OnNext(message);
		}
	}
}
