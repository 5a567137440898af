/*
 * Syncs the refresh status once, the first time the monitored service reports it is available.
 * Trigger emits at most one value. Connect runs the sync task as an observable and retries on
 * failure. If every attempt fails it logs the error and emits false, so the stream ends without an
 * error reaching subscribers.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Client.Clients;
using Client.Clients.RefreshInTouch;
using Velnonor.Logging;
using global::Flow.Reactive.Services;
using global::Flow.Rx.Extensions;
using ServiceMonitor.Monitor.Service;

public class LoadInitialRefreshInTouchStatus : TriggerNano<Unit>
{
    private readonly IServiceMonitor _serviceMonitor;
    private readonly ILogger _logger;
    private readonly IRefreshInTouchClient _client;

    public override IObservable<Unit> Connect() =>
        Trigger
            .ConcatSelect(_ => _client.SyncRefreshInTouchStatus().ToObservable())
            .Retry(3)
            .Catch((Exception ex) =>
            {
                _logger.Debug("Failed to refresh loading InTouch status upon request: " + (ex.InnerException ?? ex).Message);
                return Observable.Return(false);
            })
            .Select(_ => Unit.Default);

    protected override IObservable<Unit> Trigger =>
        _serviceMonitor.IsAvailable
            .DistinctUntilChanged()
            .Where(serviceUp => serviceUp)
            .Take(1)
            .Select(_ => Unit.Default);

    public LoadInitialRefreshInTouchStatus(
        IInTouchClientFactory factory,
        IServiceMonitor serviceMonitor,
        ILogger logger)
    {
        _serviceMonitor = serviceMonitor;
        _logger = logger;
        // One client is created here and reused by every sync attempt.
        _client = factory.GenerateRefreshInTouchClient();
    }
}
