/*
 * Sets InTouchState's status to Healing whenever the service and server monitors both report
 * available and the healing monitor reports unavailable; Trigger combines their latest values and
 * Connect writes the status through Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using InTouch.ApiControllers.Domain;

using InTouch.ServiceMonitor.Monitor;
using InTouch.ServiceMonitor.Monitor.Healing;
using InTouch.ServiceMonitor.Monitor.Server;
using InTouch.ServiceMonitor.Monitor.Service;

using Flow.Reactive.Services;

using InTouch.App.Flow.Status.Streams;

using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Status.Nanos;

class HealingObserver
  : TriggerNano<(bool notHealing, bool healthy)> {
  readonly IHealingMonitor _healing;
  readonly IEnumerable<IMonitor> _otherMonitors;

  /// <summary>
  /// CombineLatest waits until every monitor has reported once. Example: service true, server true,
  /// healing false gives first = !(true &amp;&amp; true) = false and last = !false = true, so
  /// (false, true) passes; a false from service or server makes first true and the value is
  /// dropped.
  /// </summary>
  protected override IObservable<(bool notHealing, bool healthy)> Trigger =>
    new[] {
        _otherMonitors
          .Select(monitor => monitor.IsAvailable)
          .CombineLatest(monitors => !monitors.All(isAvailable => isAvailable)),
        _healing.IsAvailable.Select(notHealing => !notHealing)
      }
      .CombineLatest()
      .Select(availabilities => (notHealing: availabilities.First(), healthy: availabilities.Last()))
      .Where(observer => !observer.notHealing && observer.healthy);

  public HealingObserver(IHealingMonitor healing, IServiceMonitor service, IServerMonitor server) {
    _healing = healing;
    _otherMonitors = new IMonitor[] {
      service, server
    };
  }

  public override IObservable<Unit> Connect() =>
    Trigger.Update<(bool notHealing, bool healthy), InTouchState>(this,
      (_, systemTray) => {
        systemTray.Status = InTouchStatus.Healing;
      });
}
