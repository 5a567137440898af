/*
 * Turns network address change events into Available/Unavailable statuses. The current
 * availability comes first, then it is re-read on each address change. Throttle keeps a value only
 * after 500 ms pass without another, so a burst of changes yields one status. NetInterface wraps
 * the static NetworkChange event and NetworkInterface check.
 */
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace InTouch.ServiceMonitor.Monitor.Server;

public class NetworkAvailabilityMonitor : INetworkAvailabilityMonitor
{
    public IObservable<NetworkStatus> Status { get; }

    public NetworkAvailabilityMonitor(INetworkInterface networkInterface)
    {
        Status = Observable
            .FromEventPattern<NetworkAddressChangedEventHandler, EventArgs>(h => networkInterface.NetworkAddressChanged += h,
                                                                            h => networkInterface.NetworkAddressChanged -= h)
            .Select(_ => networkInterface.GetIsNetworkAvailable())
            .StartWith(networkInterface.GetIsNetworkAvailable())
            .Throttle(TimeSpan.FromMilliseconds(500))
            .Select(available => available ? NetworkStatus.Available : NetworkStatus.Unavailable);
    }
}

internal class NetInterface : INetworkInterface
{
    public event NetworkAddressChangedEventHandler NetworkAddressChanged
    {
        add => NetworkChange.NetworkAddressChanged += value;
        remove => NetworkChange.NetworkAddressChanged -= value;
    }
    public bool GetIsNetworkAvailable() => NetworkInterface.GetIsNetworkAvailable();
}
