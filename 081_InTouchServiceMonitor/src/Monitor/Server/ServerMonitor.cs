/*
 * Reports server reachability. While the network is available it calls dataServices.Monitor() at
 * once and then every 30 seconds. When the network drops it emits false immediately. Switch
 * disposes the previous inner stream on every status change, so a polling timer stops as soon as
 * the network goes away.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Flow.Rx.Extensions;
using InTouch.DataServicesClient.Client;

namespace InTouch.ServiceMonitor.Monitor.Server;

public class ServerMonitor : BaseMonitor, IServerMonitor
{
    public static TimeSpan CheckInterval => TimeSpan.FromSeconds(30);
    public override MonitorSource Source => MonitorSource.Server;

    public ServerMonitor(INetworkAvailabilityMonitor networkMonitor, 
        IDataServicesClient dataServices,
        IScheduler scheduler)
    {
        Availability = networkMonitor.Status
                                     .Select(status => status switch
                                     {
                                         NetworkStatus.Available => Observable
                                                                    .Timer(TimeSpan.Zero, CheckInterval, scheduler)
                                                                    .Select(_ => dataServices.Monitor()),
                                         _ => Observable.Return(false)
                                     })
                                     .Switch()
                                     .DistinctUntilChanged()
                                     .SubscribeOn(scheduler)
                                     .Publish()
                                     .RefCount()
                                     .AddToDisposables(Subscriptions);
    }

    protected override bool InitialAvailabilityState => true;
}
