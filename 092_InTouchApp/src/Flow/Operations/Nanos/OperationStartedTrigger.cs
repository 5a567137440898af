/*
 * Receives OperationStarted messages from the aggregator, pushes them through a subject, and in
 * Connect creates or refreshes the matching report in the ServiceSideOperationsHistory as Started.
 * The report is located by operation id within the list for the app name, which Ensure creates on
 * first use. Unlike the progress trigger, it does not check for Finished, so a started message
 * processed after completion resets the report.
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

internal class OperationStartedTrigger : TriggerNano<OperationStarted>, IReadMessage<OperationStarted>
{
    private readonly SubjectBase<OperationStarted> _subject = new Subject<OperationStarted>();

    public OperationStartedTrigger(IMessageAggregator aggregator)
    {
        aggregator.SubscribeAsync(this).Wait();
    }

    public override IObservable<Unit> Connect()
        => Trigger.Update<OperationStarted, ServiceSideOperationsHistory>(this, (started, history) =>
        {
            var reportsToBeChanged = history.Ensure(started.App.Name);

            var report = reportsToBeChanged.SingleOrDefault(r => r.Id == started.Id.ToString());

            if (report is null)
            {
                report = new ServiceSideOperationReport();
                reportsToBeChanged.Add(report);
            }

            report.Name = started.App.Name;
            // On the fraction-of-one scale used by all three triggers, this shows one percent
            // rather than zero.
            report.Percentage = 0.01;
            report.Status = ServiceSideOperationStatus.Started;
            report.Id = started.Id.ToString();
            report.Context = started.Context;
            report.Channel = started.App.Channel;
            report.Version = started.App.FullVersion;
            report.CommercialVersion = started.App.CommercialVersion;
            report.RelatedApps = started.App.Related.Select(r => r.Name);

            history.Update(report.Name, reportsToBeChanged);
        });

    protected override IObservable<OperationStarted> Trigger => _subject;

    public void Read(OperationStarted message) => _subject.OnNext(message);
}
