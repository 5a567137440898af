/*
 * Polls the Windows service named by MessageBrokerServiceName once at start and then every 15
 * seconds. It reports what the service manager returns as availability, starting from false.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Flow.Rx.Extensions;
using InTouch.ServiceMonitor.Services;

namespace InTouch.ServiceMonitor.Monitor.MessagingBroker;

public class MessagingBrokerMonitor : BaseMonitor, IMessagingBrokerMonitor
{
    public const string MessageBrokerServiceName = "mosquitto";
    private const int _monitorIntervalInSeconds = 15;

    public override MonitorSource Source => MonitorSource.MessagingBroker;

    public MessagingBrokerMonitor(IScheduler scheduler, IWindowsServiceManager windowsServiceManager)
    {
        // Timer has no scheduler argument, so ticks use Rx's default scheduler and the given
        // scheduler only affects subscription; repeated values are not filtered.
        Availability = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(_monitorIntervalInSeconds))
                                 .Select(_ => windowsServiceManager.IsRunningByServiceName(MessageBrokerServiceName))
                                 .SubscribeOn(scheduler)
                                 .Publish()
                                 .RefCount()
                                 .AddToDisposables(Subscriptions);
    }

    protected override bool InitialAvailabilityState => false;
}
