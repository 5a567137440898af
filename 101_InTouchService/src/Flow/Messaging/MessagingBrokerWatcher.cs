/*
 * Watches broker availability. Start subscribes to the monitor's IsAvailable stream and asks the
 * service configurator to start the "mosquitto" service each time the monitor reports false. The
 * subscription is held in a CompositeDisposable that Dispose ends, and Dispose also disposes the
 * monitor.
 */
using System.Reactive.Disposables;
using Flow.Rx.Extensions;
using InTouch.ServiceMonitor.Monitor.MessagingBroker;
using InTouch.Workflows.Services.WindowsService;
using InTouch.ServiceMonitor.Monitor;
using System.Reactive.Linq;

namespace InTouch.Service.Flow.Messaging
{
    internal class MessagingBrokerWatcher : IMessagingBrokerWatcher, IDisposable
    {
        private readonly IMessagingBrokerMonitor _messagingBrokerMonitor;
        private readonly IWindowsServiceConfigurator _serviceConfigurator;
        private readonly CompositeDisposable _composite = new();

        public MessagingBrokerWatcher(IMessagingBrokerMonitor messagingBrokerMonitor, IWindowsServiceConfigurator serviceConfigurator)
        {
            _messagingBrokerMonitor = messagingBrokerMonitor;
            _serviceConfigurator = serviceConfigurator;
        }

        /// <summary>
        /// Each call adds another subscription, so calling Start twice sends two start requests for
        /// every false value.
        /// </summary>
        public void Start()
        {
            _messagingBrokerMonitor
                .IsAvailable
                .Where(isRunning => !isRunning)
                .Do(_ => _serviceConfigurator.StartService("mosquitto"))
                .Subscribe()
                .AddToDisposables(_composite);
        }

        public void Dispose()
        {
            _composite.Dispose();
            _messagingBrokerMonitor?.Dispose();
        }
    }
}
