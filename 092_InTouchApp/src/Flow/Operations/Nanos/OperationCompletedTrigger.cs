/*
 * Receives OperationCompleted messages from the message aggregator and pushes each one into a
 * subject, and Connect turns that stream into updates of the ServiceSideOperationsHistory. For
 * each message, the report with the same operation id in the app's list is created if absent and
 * then overwritten as finished. The constructor blocks on the subscription task. A plain Subject
 * keeps no history, so messages read before Connect's stream is subscribed are not replayed.
 */
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Streams;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;

namespace InTouch.App.Flow.Operations.Nanos;

internal class OperationCompletedTrigger : TriggerNano<OperationCompleted>,
    IReadMessage<OperationCompleted>
{
    private readonly SubjectBase<OperationCompleted> _subject = new Subject<OperationCompleted>();

    public OperationCompletedTrigger(IMessageAggregator aggregator)
    {
        aggregator.SubscribeAsync(this).Wait();
    }

    public override IObservable<Unit> Connect()
        => Trigger.Update<OperationCompleted, ServiceSideOperationsHistory>(this, (completed, history) =>
        {
            var reportsToBeChanged = history.Ensure(completed.App.Name);

            // SingleOrDefault throws if two reports in the same app list share this id.
            var report = reportsToBeChanged.SingleOrDefault(r => r.Id == completed.Id.ToString());

            if (report is null)
            {
                report = new ServiceSideOperationReport();
                reportsToBeChanged.Add(report);
            }

            report.Name = completed.App.Name;
            // Percentage is a fraction of one here, so 1 is complete; the progress trigger divides
            // by 100 to use the same scale.
            report.Percentage = 1;
            // Finished is the status the progress trigger checks before it drops late step
            // messages for this id.
            report.Status = ServiceSideOperationStatus.Finished;
            report.Id = completed.Id.ToString();
            report.ExitCode = completed.ExitCode;
            report.Context = completed.Context;
            report.Channel = completed.App.Channel;
            report.Version = completed.App.FullVersion;
            report.CommercialVersion = completed.App.CommercialVersion;
            report.RelatedApps = completed.App.Related.Select(r => r.Name);
            report.ErrorParameters = completed.ErrorParameters;

            // Writes the list back under the key already stored for the app, whose letter case may
            // differ from the message's app name.
            history.Update(report.Name, reportsToBeChanged);
        });

    protected override IObservable<OperationCompleted> Trigger => _subject;

    public void Read(OperationCompleted message) => _subject.OnNext(message);
}
