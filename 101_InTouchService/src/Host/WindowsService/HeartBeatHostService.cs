/*
 * Publishes a HeartBeat message through the host's publisher on a timer from startup and starts
 * system healing. On shutdown it stops automatic updates first and then ends the timer
 * subscription.
 */
using System.Reactive.Linq;
using InTouch.Conventions;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Metrics;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.Services.Update;
using Microsoft.Extensions.Hosting;
using static InTouch.IPC.Common.Broadcast;

namespace InTouch.Service.Host.WindowsService;

public class HeartBeatHostService : BackgroundService
{
    private readonly IHealingManager _healingManager;
    private readonly IAutomaticUpdatesManager _automaticUpdatesManager;
    private readonly IMessagePublisher _messagePublisher;

    public IDisposable? Heartbeat { get; private set; }

    public HeartBeatHostService(IHealingManager healingManager,
        IMessagePublisherFactory factory,
        IServiceMetrics serviceMetrics,
        IAutomaticUpdatesManager automaticUpdatesManager)
    {
        _healingManager = healingManager;
        _automaticUpdatesManager = automaticUpdatesManager;
        // The publisher is fetched once, keyed by HostName, and reused on every tick.
        _messagePublisher = factory.GetOrCreateMessagePublisher(HostName);

        serviceMetrics.ReportCulture();
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // TimeSpan.Zero fires the first heartbeat immediately, then one fires every
        // HeartBeatInterval. The subscription is kept in Heartbeat so StopAsync can dispose it.
        Heartbeat = Observable.Timer(TimeSpan.Zero, InTouchService.HeartBeatInterval).Subscribe(async _ =>
        {
            try
            {
                await _messagePublisher.PublishAsync(new HeartBeat());
            }
            catch (Exception)
            {
                // A failed publish is skipped; the next tick publishes again.
            }
        });

        _healingManager.LaunchSystemHealing(false);

        // Returns at once; the heartbeat keeps running on the timer after ExecuteAsync completes.
        return Task.CompletedTask;
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        // Stopping updates is awaited before the heartbeat subscription is disposed and the base
        // stop runs.
        await _automaticUpdatesManager.StopUpdates();

        Heartbeat?.Dispose();

        await base.StopAsync(cancellationToken);
    }
}
