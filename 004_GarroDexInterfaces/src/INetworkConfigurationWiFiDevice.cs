/*
 * Describes a networked device with Wi-Fi on top of the Ethernet device contract it extends.
 * Client-mode and access-point status are exposed both as settable properties and through getter
 * methods, alongside capability and state checks for Ethernet LAN and Bluetooth.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface INetworkConfigurationWiFiDevice : INetworkConfigurationEthernetDevice
    {
        int RSSI { get; set; }
        IWiFiClientModeStatus WiFiClientModeStatus { get; set; }
        IWiFiAPModeStatus WiFiAPModeStatus { get; set; }

        /// <summary>
        /// Each bool return here and below is marshaled as a single byte for unmanaged callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsWiFiSupported();
        IWiFiClientModeStatus GetWiFiClientModeStatus();
        IWiFiAPModeStatus GetWiFiAPModeStatus();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANModeEnabled();
        IEthernetNetworkInfo GetEthernetLANInfo();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothEnabled();
    }
}
