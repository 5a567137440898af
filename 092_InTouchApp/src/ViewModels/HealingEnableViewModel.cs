/*
 * Drives a blocking maintenance message from two monitors. The message is visible while the
 * healing monitor's IsAvailable is false and the service monitor's IsAvailable is true. Every true
 * emission of that condition sends a command through the flow that closes all flyouts.
 * Subscriptions and properties are held in Properties and released by Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using Flow.Reactive.Extensions;
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Flow.Translation.Streams;
using InTouch.ServiceMonitor.Monitor;
using InTouch.ServiceMonitor.Monitor.Healing;
using InTouch.ServiceMonitor.Monitor.Service;
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public class HealingEnableViewModel : IBlockingMessageViewModel, IDisposable
{
    public ReactiveProperty<string> Title { get; protected set; }
    public ReactiveProperty<string> Message { get; protected set; }
    public ReadOnlyReactiveProperty<bool> IsVisible { get; protected set; }

    private CompositeDisposable Properties { get; } = new();
    private bool _disposed;

    public HealingEnableViewModel(
        IFlow flow,
        IHealingMonitor healing,
        IServiceMonitor serviceMonitor)
    {
        Title = flow
            .Bind(translations => translations.ResourceOrDefault("Maintenance", ""), Properties);

        // CombineLatest emits only after both monitors have produced a value. For example, healing
        // false with service true gives true, and any other pair gives false.
        var isVisible = healing.IsAvailable
            .CombineLatest(serviceMonitor.IsAvailable, (notHealing, serviceIsRunning)
                => new
                {
                    Healing = notHealing,
                    ServiceIsRunning = serviceIsRunning,
                })
            .Select(tuple
                => !tuple.Healing && tuple.ServiceIsRunning);

        // Each true value starts a SendCommand observable, and Merge subscribes to all of them;
        // the combined subscription lives in Properties.
        isVisible.Where(show => show)
            .Select(_ => flow.SendCommand(Observable.Return(new CloseAllFlyoutsCommand()),
                command => command))
            .Merge()
            .Subscribe()
            .AddToDisposables(Properties);

        IsVisible = isVisible
            .ToReadOnlyReactiveProperty()
            .AddToDisposables(Properties);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // The flag is set before disposing, so a call made while Properties is being disposed
        // returns early.
        _disposed = true;

        Properties?.Dispose();
    }
}
