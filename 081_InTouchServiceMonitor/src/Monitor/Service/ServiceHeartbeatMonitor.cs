using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using InTouch.Conventions;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;

namespace InTouch.ServiceMonitor.Monitor.Service;

/// <summary>
/// Turns heartbeat messages into Healthy or Unhealthy: one missed timeout interval emits Unhealthy,
/// and the next heartbeat emits Healthy again.
/// </summary>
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
        // Blocks until the aggregator subscription completes; Read can run before
        // HeartbeatReporter is assigned on the next line.
        _messageAggregator.SubscribeAsync(this).Wait();
        HeartbeatReporter = new Subject<Unit>();
        var timeOuts = new Subject<bool>();

        // Timeout errors when no heartbeat arrives within the interval; RetryWhen resubscribes and
        // pushes false into timeOuts each time.
        var heartbeat = HeartbeatReporter
            .Select(_ => true)
            .Timeout(InTouchService.HeartBeatTimeOutInterval, scheduler)
            .RetryWhen(ex => ex.Do(_ => timeOuts.OnNext(false)));

        // StartWith assumes Healthy before any heartbeat arrives; DistinctUntilChanged stops
        // repeated Unhealthy values on each timeout; RefCount shares one timer across subscribers.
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
