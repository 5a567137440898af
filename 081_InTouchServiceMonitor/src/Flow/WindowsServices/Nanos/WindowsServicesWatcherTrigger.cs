/*
 * Polls the monitored Windows services and rewrites the per-app availability stream with the
 * results. A timer ticks at once and then every interval, and each tick is combined with the
 * latest query, so a new service list also triggers a check. Each poll checks up to five services
 * at the same time on the default scheduler and gathers the results into one list. The stream is
 * then cleared and refilled from that list.
 */
namespace InTouch.ServiceMonitor.Flow.WindowsServices.Nanos;
using global::Flow.Reactive.Services;
using Flow.WindowsServices.Streams;
using System.Reactive;
using System.Reactive.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Services;
using Monitor.Service;
using System.Reactive.Concurrency;

internal class WindowsServicesWatcherTrigger : QueryNano<WindowsServicesForMonitor>
{
    private readonly IWindowsServiceManager _windowsServiceManager;
    private readonly IServiceMonitor _serviceMonitor;
    /// <summary>
    /// Poll period in seconds; the first poll fires immediately because the timer's due time is
    /// zero.
    /// </summary>
    private const int _watcherInternalInSeconds = 10;
    /// <summary>
    /// Maximum number of service checks a single poll runs at the same time.
    /// </summary>
    private const int _watcherMaxParallelismThrottle = 5;

    public override IObservable<Unit> Connect()
    {
        return Observable
            .Merge(
                Observable
                    .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(_watcherInternalInSeconds))
                    .CombineLatest(Query, (_, query) => query)
                    .Select(MonitorServicesInParallel)
            )
            .Update(this, (IList<(string App, bool IsRunning)> data, WindowsServicesAvailabilityByAppName stream) =>
            {
                // Clearing first removes apps that are no longer in the query; an empty result
                // leaves the stream empty.
                stream.Clear();

                if (data.Any())
                {
                    stream.UpdateMultiple(data.ToList());
                }
            });
    }

    /// <summary>
    /// Results arrive in completion order, not input order, because the merged checks finish
    /// independently.
    /// </summary>
    private IObservable<IList<(string App, bool IsRunning)>> MonitorServicesInParallel(WindowsServicesForMonitor servicesToMonitor)
    {
        return servicesToMonitor.Services
            .ToObservable()
            .Select(service => Observable.Defer(() =>
                Observable.Merge(Observable.Start(() => IsServiceRunning(service)
                    .Select(isRunning => (service.App, isRunning)), Scheduler.Default))))
            .Merge(_watcherMaxParallelismThrottle)
            .ToList();
    }

    private IObservable<bool> IsServiceRunning(WindowsServiceData service)
    {
        // For InTouch, a stopped service does not settle the result: the service monitor's
        // availability decides, and only its first value is taken so the check completes.
        if (service.App.Equals("InTouch"))
        {
            if (_windowsServiceManager.IsRunningByServiceName(service.ServiceName) == false)
            {
                return _serviceMonitor
                    .IsAvailable
                    .Take(1);
            }
            
            // If InTouch is already running, it will be considered to be available.
            return Observable.Return(true);
        }
        
        // Other apps report only the Windows service state, which is read when this method is
        // called inside the scheduled check.
        return Observable
            .Return(_windowsServiceManager.IsRunningByServiceName(service.ServiceName));
    }

    public WindowsServicesWatcherTrigger(IWindowsServiceManager windowsServiceManager, IServiceMonitor serviceMonitor)
    {
        _windowsServiceManager = windowsServiceManager;
        _serviceMonitor = serviceMonitor;
    }
}
