/*
 * Sets InTouchState's status to Online whenever the latest IsAvailable value of every supplied
 * monitor is true, writing it through Update in Connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using InTouch.ServiceMonitor.Monitor;

using Flow.Reactive.Services;

using InTouch.App.Flow.Status.Streams;

using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Status.Nanos;

class OnlineReporter
  : TriggerNano<bool> {
  readonly IEnumerable<IMonitor> _monitors;

  public override IObservable<Unit> Connect() =>
    Trigger.Update<bool, InTouchState>(this,
      (_, inTouchState) => {
        inTouchState.Status = InTouchStatus.Online;
      });
  /// <summary>
  /// Nothing passes until each monitor has reported once; after that every report re-checks all
  /// latest values, so a repeated all-true state sets Online again.
  /// </summary>
  protected override IObservable<bool> Trigger =>
    _monitors
      .Select(monitor => monitor.IsAvailable)
      .CombineLatest(monitors => monitors.All(isAvailable => isAvailable))
      .Where(online => online);

  public OnlineReporter(IEnumerable<IMonitor> monitors) {
    _monitors = monitors;
  }
}
