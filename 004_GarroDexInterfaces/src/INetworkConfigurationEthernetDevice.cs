/*
 * Describes a networked device found over Ethernet, with identity and address fields and
 * capability queries for LAN, Wi-Fi and Bluetooth. INetworkConfigurationHostAdapter takes this
 * type in SetActiveEthernetDevices and Delete.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface INetworkConfigurationEthernetDevice
    {
        string SerialNumber { get; set; }
        string Description { get; set; }
        string IpAddress { get; set; }
        string MacAddress { get; set; }
        string FirmwareVersion { get; set; }
        /// <summary>
        /// IsManualIpAddress and IsRegistryDefined are settable bools marshalled as one byte in
        /// both directions. ConnectionId is an int, the same type that
        /// SetNetworkedDeviceDescription takes to pick a device.
        /// </summary>
        bool IsManualIpAddress { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool IsRegistryDefined { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int ConnectionId { get; set; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANModeEnabled();
        IEthernetNetworkInfo GetEthernetLANInfo();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsWiFiSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothEnabled();
    }
}
