/*
 * Turns the two update messages from the message bus into license-check statuses and publishes
 * each one as a status-update notification. An updating message maps to Checking and a finished
 * message maps to Success. Both flow through an internal Subject, which serves as the nano's
 * trigger.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Flow.Reactive.Services;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.DTO;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using CheckLicenseStatus = InTouch.DTO.CheckLicenseStatus;

namespace InTouch.App.Flow.Presentation.MainPage.Nanos;

internal class GemaltoUpdatesQueue : TriggerNano<CheckLicenseStatus>, IReadMessage<GemaltoUpdating>, IReadMessage<GemaltoUpdateFinished>
{
    public override IObservable<Unit> Connect()
        => Trigger.Notify(this, status => new GEMALTOStatusUpdate(status));

    protected override IObservable<CheckLicenseStatus> Trigger => StatusPublisher;
    
    private SubjectBase<CheckLicenseStatus> StatusPublisher { get; } = new Subject<CheckLicenseStatus>();

    public GemaltoUpdatesQueue(IMessageAggregator bus)
    {
        // Wait blocks the constructor until the bus subscription completes, so the object is
        // already registered for both messages once construction returns.
        bus.SubscribeAsync(this).Wait();
    }

    public void Read(GemaltoUpdating msg) => StatusPublisher.OnNext(CheckLicenseStatus.Checking);
    public void Read(GemaltoUpdateFinished msg) => StatusPublisher.OnNext(CheckLicenseStatus.Success);
}
