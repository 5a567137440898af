/*
 * Tests the heartbeat monitor and the service monitor against small classes written here, on an Rx
 * HistoricalScheduler whose clock moves only when a test calls AdvanceBy. One test delivers a
 * heartbeat from inside the subscribe call and expects the first status to be Healthy. The other
 * reports the Windows service as never running, pushes heartbeat statuses through a Subject, and
 * checks that availability follows the latest heartbeat.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using InTouch.ServiceMonitor.Monitor.Service;
using InTouch.ServiceMonitor.Services;
using Xunit;

namespace InTouch.Apps.Tests;

/// <summary>
/// The app's view of the InTouch service: the service poll or a healthy heartbeat marks it available.
/// </summary>
public class ServiceMonitorTests
{
    /// <summary>
    /// Every poll finds the service stopped and every start fails, so any availability in these
    /// tests can only come from the heartbeat.
    /// </summary>
    private sealed class StoppedServices : IWindowsServiceManager
    {
        public bool IsRunningByServiceName(string serviceName) => false;
        public bool StartByServiceName(string serviceName) => false;
        public string GetNameByAppProperties(string defaultValue, IDictionary<string, string> properties) => defaultValue;
    }

    /// <summary>
    /// Hands back the given observable as Status, so a test drives the monitor by pushing values
    /// into it.
    /// </summary>
    private sealed class Heartbeats(IObservable<HeartbeatStatus> status) : IServiceHeartbeatMonitor
    {
        public IObservable<HeartbeatStatus> Status { get; } = status;
        public void Dispose() { }
    }

    // Delivers a heartbeat while the subscription is being made.
    private sealed class BeatOnSubscribe : IMessageAggregator
    {
        public Task SubscribeAsync(object subscriber) => SubscribeAsync(subscriber, null, null);
        /// <summary>
        /// The cast throws if the subscriber cannot read HeartBeat messages. The beat is delivered
        /// synchronously, before the returned task completes.
        /// </summary>
        public Task SubscribeAsync(object subscriber, string hostName, string topic)
        {
            ((IReadMessage<HeartBeat>)subscriber).Read(new HeartBeat());
            return Task.CompletedTask;
        }
        public Task UnsubscribeAsync(object subscriber) => Task.CompletedTask;
        public void Dispose() { }
    }

    [Fact]
    public void Heartbeat_arriving_during_subscription_leaves_the_monitor_healthy()
    {
        using var monitor = new ServiceHeartbeatMonitor(new BeatOnSubscribe(), new HistoricalScheduler());

        // Blocks until Status emits its first value. The scheduler is never advanced here, so
        // nothing timed on it runs before that value is read.
        Assert.Equal(HeartbeatStatus.Healthy, monitor.Status.FirstAsync().Wait());
    }

    [Fact]
    public void Service_polled_as_stopped_is_available_while_its_heartbeat_is_healthy_only()
    {
        var scheduler = new HistoricalScheduler();
        var heartbeat = new Subject<HeartbeatStatus>();
        using var monitor = new ServiceMonitor.Monitor.Service.ServiceMonitor(new StoppedServices(), new Heartbeats(heartbeat), scheduler);
        var available = new List<bool>();
        monitor.IsAvailable.Subscribe(available.Add);
        // Each AdvanceBy runs only the monitor's work that falls due within that second of virtual
        // time. The list therefore gains values only at these steps.
        scheduler.AdvanceBy(TimeSpan.FromSeconds(1));

        // available collects every value since the subscription; Last is the current state after
        // each step.
        heartbeat.OnNext(HeartbeatStatus.Healthy);
        scheduler.AdvanceBy(TimeSpan.FromSeconds(1));
        Assert.True(available.Last());

        heartbeat.OnNext(HeartbeatStatus.Unhealthy);
        scheduler.AdvanceBy(TimeSpan.FromSeconds(1));
        Assert.False(available.Last());
    }
}
