/*
 * Wraps network address-change notifications and a current availability check behind an interface.
 */
namespace InTouch.ServiceMonitor.Monitor.Server;

using System.Net.NetworkInformation;

public interface INetworkInterface
{
    event NetworkAddressChangedEventHandler NetworkAddressChanged;

    bool GetIsNetworkAvailable();
}
