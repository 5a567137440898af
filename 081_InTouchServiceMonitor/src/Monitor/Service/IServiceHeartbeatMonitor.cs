/*
 * Disposable source of heartbeat status, reported as a stream of healthy or unhealthy values.
 */
namespace InTouch.ServiceMonitor.Monitor.Service;

using System;

public enum HeartbeatStatus
{
    Unhealthy,
    Healthy,
}

public interface IServiceHeartbeatMonitor: IDisposable
{
    IObservable<HeartbeatStatus> Status { get; }
}
