using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Flow.Rx.Extensions;
using InTouch.ServiceMonitor.Services;

namespace InTouch.ServiceMonitor.Monitor.Service;

using System;

/// <summary>
/// Judges whether the local InTouch service is up from two signals: a poll of the Windows service
/// named "InTouch" every 10 seconds and the heartbeat status. CombineLatest emits only after both
/// sides have produced a value. The watcher's leading false and the heartbeat's initial Healthy
/// supply those values at once. Before that, IsAvailable holds false.
/// </summary>
public class ServiceMonitor : BaseMonitor, IServiceMonitor
{
    private const int _watcherInternalInSeconds = 10;

    public override MonitorSource Source => MonitorSource.Service;

    public ServiceMonitor(IWindowsServiceManager windowsServiceManager, IServiceHeartbeatMonitor heartbeatMonitor, IScheduler scheduler)
    {
        // StartWith(false) is applied last, so subscribers see false ahead of the first poll
        // result.
        var windowsServiceWatcher = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(_watcherInternalInSeconds), scheduler)
                                              .Select(_ => windowsServiceManager.IsRunningByServiceName("InTouch"))
                                              .SubscribeOn(scheduler)
                                              .AddToDisposables(Subscriptions)
                                              .StartWith(false);
        // Healthy gives true, so a healthy heartbeat alone marks the service available.
        var heartbeatWatcher = heartbeatMonitor.Status
                                               .Select(status => status switch
                                               {
                                                   HeartbeatStatus.Healthy => true,
                                                   _ => false
                                               })
                                               .SubscribeOn(scheduler)
                                               .AddToDisposables(Subscriptions);
        // Available while the "InTouch" service reports running or starting, or while the
        // heartbeat is healthy.
        Availability = windowsServiceWatcher
                       .CombineLatest(heartbeatWatcher, (isServiceRunning, heartBeatMonitor) => isServiceRunning || heartBeatMonitor)
                       .DistinctUntilChanged()
                       .AddToDisposables(Subscriptions);
    }

    protected override bool InitialAvailabilityState => false;
}
