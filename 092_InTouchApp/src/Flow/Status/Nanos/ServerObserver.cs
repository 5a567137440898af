/*
 * Sets InTouchState's status to ServerDown whenever the server monitor's latest report is
 * unavailable; the other monitors' reports only trigger a re-check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using InTouch.ServiceMonitor.Monitor;
using InTouch.ServiceMonitor.Monitor.Server;

using Flow.Reactive.Services;

using InTouch.App.Flow.Status.Streams;

using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Status.Nanos;

class ServerObserver
  : TriggerNano<bool> {
  readonly IServerMonitor _monitor;
  readonly IEnumerable<IMonitor> _otherMonitors;

  /// <summary>
  /// Both sides must have emitted first: a server-down report sets nothing until some other monitor
  /// has reported at least once.
  /// </summary>
  protected override IObservable<bool> Trigger =>
    _otherMonitors
      .Select(monitor => monitor.IsAvailable)
      .Merge()
      .CombineLatest(_monitor.IsAvailable, (_, serverUp) => !serverUp)
      .Where(serverDown => serverDown);

  public ServerObserver(IServerMonitor monitor, IEnumerable<IMonitor> monitors) {
    _monitor = monitor;
    // Except drops the server monitor itself from the tick sources, along with any duplicates.
    _otherMonitors = monitors.Except(new[] {
      monitor
    });
  }

  public override IObservable<Unit> Connect() =>
    Trigger.Update<bool, InTouchState>(this,
      (_, inTouchState) => {
        inTouchState.Status = InTouchStatus.ServerDown;
      });
}
