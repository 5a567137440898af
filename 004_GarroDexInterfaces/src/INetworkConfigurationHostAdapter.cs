/*
 * Represents one host network adapter, with its link state given as
 * System.Net.NetworkInformation's OperationalStatus. It offers operations on the devices reached
 * through it: listing them, setting a description by connection id, choosing the active Ethernet
 * and Wi-Fi devices, adding an Ethernet device by IP address, and deleting one.
 */
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface INetworkConfigurationHostAdapter
    {
        string AdapterName { get; set; }
        string AdapterDescription { get; set; }
        VelnonorNetworkInterfaceType NetworkInterfaceType { get; set; }
        string MACAddress { get; set; }
        OperationalStatus OperationalStatus { get; set; }
        bool IsCurrentAdapter { [return: MarshalAs(UnmanagedType.U1)]  get; [param: MarshalAs(UnmanagedType.U1)] set; }

        NetworkConfigurationNetworkedDevices GetNetworkedDevicesList();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetNetworkedDeviceDescription(int connectionId, string description);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetActiveEthernetDevices(INetworkConfigurationEthernetDevice[] ethernetDeviceList);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetActiveWiFiDevices(INetworkConfigurationWiFiDevice[] wifiDeviceList);

        /// <summary>
        /// This overload takes a flag for this adapter, whereas
        /// INetworkConfigurationManager.SetCurrentHostAdapter takes the adapter object itself.
        /// IsCurrentAdapter is the matching property.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetCurrentHostAdapter([MarshalAs(UnmanagedType.U1)] bool setAsCurrent);

        [return: MarshalAs(UnmanagedType.U1)]
        bool AddEthernetDevice(string ipAddress);

        [return: MarshalAs(UnmanagedType.U1)]
        bool Delete(INetworkConfigurationEthernetDevice ethernet_device);
    }
}
