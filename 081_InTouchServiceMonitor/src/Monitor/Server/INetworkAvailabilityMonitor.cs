/*
 * Exposes network availability as a stream of two states, available or unavailable.
 */
namespace InTouch.ServiceMonitor.Monitor.Server;

using System;

public interface INetworkAvailabilityMonitor
{
    IObservable<NetworkStatus> Status { get; }
}

public enum NetworkStatus
{
    Available,
    Unavailable
}
