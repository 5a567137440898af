/*
 * Whenever the main service monitor changes to unavailable, a refresh icon still showing Checking
 * is set to Unchecked. Reports from the other monitors only re-check the main service's latest
 * state. Any other icon status is left as it is.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using ServiceMonitor.Monitor;
using ServiceMonitor.Monitor.Service;
using Streams;
using ViewModels;

internal class UpdateRefreshInTouchStatusOnServiceOffline : TriggerNano<bool>
{
    private readonly IServiceMonitor _monitor;
    private readonly IEnumerable<IMonitor> _otherMonitors;

    public UpdateRefreshInTouchStatusOnServiceOffline(IServiceMonitor monitor, IEnumerable<IMonitor> otherMonitors)
    {
        this._monitor = monitor;
        // Except drops the main monitor from the injected list so its stream is not merged twice;
        // the result is lazy and is filtered again each time it is enumerated.
        _otherMonitors = otherMonitors.Except(new[] { _monitor });
    }

    protected override IObservable<bool> Trigger =>
        _otherMonitors
            .Select(monitor => monitor.IsAvailable)
            .Merge()
            .CombineLatest(_monitor.IsAvailable, (_, serviceUp) => serviceUp)
            .DistinctUntilChanged()
            .Where(serviceUp => !serviceUp);

    public override IObservable<Unit> Connect() =>
         Trigger.AndQuery<bool, RefreshInTouchData>(this)
            .Where(query => query.Item2.Status == RefreshIconStatus.Checking)
            .Select(query => query.Item1)
            .Update<bool, RefreshInTouchData>(this, (_, refreshInTouchData) => refreshInTouchData.Status = RefreshIconStatus.Unchecked);
}
