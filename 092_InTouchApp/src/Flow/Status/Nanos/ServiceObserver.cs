/*
 * Sets InTouchState's status to ServiceDown whenever the service monitor's latest report is
 * unavailable, re-checked on each report from it or from the other monitors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using InTouch.ServiceMonitor.Monitor;
using InTouch.ServiceMonitor.Monitor.Service;

using Flow.Reactive.Services;

using InTouch.App.Flow.Status.Streams;

using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Status.Nanos;

class ServiceObserver 
  : TriggerNano<bool> {
   readonly IServiceMonitor _monitor;
   readonly IEnumerable<IMonitor> _otherMonitors;
      
   /// <summary>
   /// CombineLatest needs one value from each side, so with no other monitors at all nothing is
   /// ever emitted.
   /// </summary>
   protected override IObservable<bool> Trigger =>
     _otherMonitors.Select(monitor => monitor.IsAvailable)
       .Merge()
       .CombineLatest(_monitor.IsAvailable, (_, serviceUp) => serviceUp)
       .Where(serviceUp => !serviceUp);
      
   public ServiceObserver(IServiceMonitor monitor, IEnumerable<IMonitor> otherMonitors) {
     _monitor = monitor;
     // Except is deferred and keeps each remaining monitor once, excluding the service monitor
     // itself.
     _otherMonitors = otherMonitors.Except(new[] {
       _monitor
     });
   }

   public override IObservable<Unit> Connect() =>
     Trigger.Update<bool, InTouchState>(this,
       (_, inTouchState) => {
         inTouchState.Status = InTouchStatus.ServiceDown;
       });
}
