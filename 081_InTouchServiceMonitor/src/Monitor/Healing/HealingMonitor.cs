/*
 * Reports availability as false while a healing run is in progress. HealingStarted and
 * HealingCompleted messages push true or false into HealingListener. Each time the service monitor
 * reports the service available, the client is asked synchronously whether healing is running.
 * Both sources are merged, negated, deduplicated and shared before they are handed to BaseMonitor.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Flow.Rx.Extensions;
using InTouch.IPC.DTOs.HealingEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using InTouch.ServiceMonitor.Monitor.Service;

namespace InTouch.ServiceMonitor.Monitor.Healing;

public class HealingMonitor : BaseMonitor, IHealingMonitor, IReadMessage<HealingStarted>, IReadMessage<HealingCompleted>
{
    private readonly IMessageAggregator _messageAggregator;
    private readonly IHealingClient _client;

    private Subject<bool> HealingListener { get; } = new();
    public override MonitorSource Source => MonitorSource.Healing;

    public void Read(HealingStarted message)
    {
        HealingListener.OnNext(true);
    }

    public void Read(HealingCompleted message)
    {
        HealingListener.OnNext(false);
    }

    public HealingMonitor(IServiceMonitor serviceMonitor,
        IScheduler scheduler,
        IMessageAggregator messageAggregator,
        IHealingClient client)
    {
        _messageAggregator = messageAggregator;
        _client = client;

        // Blocks until the aggregator subscription exists, so Read can receive messages from then
        // on; Dispose undoes it.
        _messageAggregator.SubscribeAsync(this).Wait();

        // Example: the service comes up while IsRunning returns true, so false is reported;
        // HealingCompleted then gives true, and a repeated true is dropped.
        Availability = serviceMonitor.IsAvailable
                                     .Where(connected => connected)
                                     .Select(_ => HealingRunning)
                                     .Merge(HealingListener)
                                     .Select(healing => !healing)
                                     .DistinctUntilChanged()
                                     .SubscribeOn(scheduler)
                                     .Publish()
                                     .RefCount()
                                     .AddToDisposables(Subscriptions);
    }

    public override void Dispose()
    {
        base.Dispose();
        _messageAggregator.UnsubscribeAsync(this).Wait();
    }

    /// <summary>
    /// Starts as available, before any service or healing signal.
    /// </summary>
    protected override bool InitialAvailabilityState => true;

    private bool HealingRunning
    {
        get
        {
            // Waits on the client's task; an exception from the request surfaces here wrapped in
            // an AggregateException.
            var result = _client.IsRunning();
            return result.Result;
        }
    }
}
