/*
 * Sends network configuration commands for one host adapter to the driver, with the mac_address
 * field first in every call and the method's own values after it in parameter order. The manager's
 * SetCurrentHostAdapter(hostAdapter) calls SetCurrentHostAdapter(true) on the adapter. The
 * manager's GetHostAdapterList marks an adapter current by comparing its MACAddress with the
 * driver's CurrentHostAdapter reading.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class NetworkConfigurationHostAdapterImplementer
    {
        public virtual bool AddEthernetDevice(string ipAddress)
        {
            // ipAddress is forwarded as text, without parsing or validation here.
            return the_api.Command(nameof(AddEthernetDevice), mac_address, ipAddress);
        }

        public virtual bool Delete(INetworkConfigurationEthernetDevice ethernet_device)
        {
            return the_api.Command(nameof(Delete), mac_address, ethernet_device);
        }

        public virtual NetworkConfigurationNetworkedDevices GetNetworkedDevicesList()
        {
            NetworkConfigurationNetworkedDevices value;
            the_api.TryRead(nameof(GetNetworkedDevicesList), out value, mac_address);
            // Returned as TryRead left it, with no fallback applied, unlike the array readings
            // elsewhere.
            return value;
        }

        public virtual bool SetActiveEthernetDevices(INetworkConfigurationEthernetDevice[] ethernetDeviceList)
        {
            return the_api.Command(nameof(SetActiveEthernetDevices), mac_address, ethernetDeviceList);
        }

        public virtual bool SetActiveWiFiDevices(INetworkConfigurationWiFiDevice[] wifiDeviceList)
        {
            return the_api.Command(nameof(SetActiveWiFiDevices), mac_address, wifiDeviceList);
        }

        public virtual bool SetCurrentHostAdapter(bool setAsCurrent)
        {
            return the_api.Command(nameof(SetCurrentHostAdapter), mac_address, setAsCurrent);
        }

        public virtual bool SetNetworkedDeviceDescription(int connectionId, string description)
        {
            return the_api.Command(nameof(SetNetworkedDeviceDescription), mac_address, connectionId, description);
        }
    }
}
