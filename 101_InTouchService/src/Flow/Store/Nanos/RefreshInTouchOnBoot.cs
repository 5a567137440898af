/*
 * Sends a single RefreshInTouchCommand once the server monitor reports available and at least one
 * other monitor has reported any value. Take(1) completes the trigger after that.
 */
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.ServiceMonitor.Monitor;
using InTouch.ServiceMonitor.Monitor.Server;
using InTouch.Workflows.Flow.Library.Commands;

namespace InTouch.Service.Flow.Store.Nanos
{
    internal class RefreshInTouchOnBoot : TriggerNano<bool>
    {
        private readonly IServerMonitor _monitor;
        private readonly IEnumerable<IMonitor> _otherMonitors;

        public RefreshInTouchOnBoot(IServerMonitor monitor, IEnumerable<IMonitor> otherMonitors)
        {
            _monitor = monitor;
            // Except uses default equality and also drops duplicates. It is deferred, so it is
            // re-evaluated each time Trigger is read.
            _otherMonitors = otherMonitors.Except([_monitor]);
        }

        /// <summary>
        /// If there are no other monitors, the merged side never emits, so CombineLatest never
        /// fires and no command is sent.
        /// </summary>
        protected override IObservable<bool> Trigger => _otherMonitors
            .Select(monitor => monitor.IsAvailable)
            .Merge()
            .CombineLatest(_monitor.IsAvailable, (_, serverUp) => serverUp)
            .Where(serverUp => serverUp)
            .Take(1);

        public override IObservable<System.Reactive.Unit> Connect() =>
            NanoExtensions.SendCommand(Trigger, this, _ => new RefreshInTouchCommand());
    }
}
