/*
 * Turns heartbeat messages into a Healthy/Unhealthy stream. Read pushes each HeartBeat into
 * HeartbeatReporter. If none arrives within HeartBeatTimeOutInterval, Timeout errors, and
 * RetryWhen emits false on timeOuts and resubscribes, which restarts the timer. The output starts
 * Healthy, passes only changes and is shared while any subscriber remains.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using InTouch.Conventions;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;

namespace InTouch.ServiceMonitor.Monitor.Service;

public class ServiceHeartbeatMonitor : IServiceHeartbeatMonitor, IDisposable, IReadMessage<HeartBeat>
{
    private readonly IMessageAggregator _messageAggregator;
    public IObservable<HeartbeatStatus> Status { get; }

    public void Read(HeartBeat message)
    {
        HeartbeatReporter.OnNext(Unit.Default);
    }

    public ServiceHeartbeatMonitor(IMessageAggregator messageAggregator, IScheduler scheduler)
    {
        _messageAggregator = messageAggregator;
        // Read can run as soon as the aggregator subscription is made, so HeartbeatReporter is
        // assigned first; blocks until the subscription completes.
        HeartbeatReporter = new Subject<Unit>();
        _messageAggregator.SubscribeAsync(this).Wait();
        var timeOuts = new Subject<bool>();

        // A long silence yields a false per timeout interval, but DistinctUntilChanged below
        // collapses them into one Unhealthy until a heartbeat arrives.
        var heartbeat = HeartbeatReporter
            .Select(_ => true)
            .Timeout(InTouchService.HeartBeatTimeOutInterval, scheduler)
            .RetryWhen(ex => ex.Do(_ => timeOuts.OnNext(false)));

        Status = heartbeat
            .Merge(timeOuts)
            .Select(success => success ? HeartbeatStatus.Healthy : HeartbeatStatus.Unhealthy)
            .StartWith(HeartbeatStatus.Healthy)
            .DistinctUntilChanged()
            .Publish()
            .RefCount();
    }

    public void Dispose()
    {
        _messageAggregator.UnsubscribeAsync(this).Wait();
    }

    private Subject<Unit> HeartbeatReporter { get; }
}
