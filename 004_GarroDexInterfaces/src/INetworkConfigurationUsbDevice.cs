using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// An arm on USB. The USB link is the channel used here to set up the arm's own Ethernet, WiFi
    /// and Bluetooth settings.
    /// </summary>
    public interface INetworkConfigurationUsbDevice
    {
        string SerialNumber { get; set; }
        string Description { get; set; }
        string FirmwareVersion { get; set; }
        GarroDexModel ArmModel { get; set; }
        int ConnectionId { get; set; }

        /// <summary>
        /// The device family, from its model.
        /// </summary>
        ArmType Type { get; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANModeEnabled();
        IEthernetNetworkInfo GetEthernetLANInfo();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetEthernetLANInfo(IEthernetNetworkInfo networkInfo);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsWiFiSupported();

        IWiFiClientModeStatus GetWiFiClientModeStatus();
        IWiFiAPModeStatus GetWiFiAPModeStatus();

        /// <summary>
        /// With dhcp set to true the arm gets its address from the network; with dhcp set to false,
        /// the ipAddress and subnetMask values are used as a static address.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeConnect(string ssid, string ssidKey, SecurityType securityType, [MarshalAs(UnmanagedType.U1)] bool dhcp, string ipAddress, string subnetMask);

        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiAPModeEnable();

        /// <summary>
        /// Sets up access point mode. With dhcp set to true, the arm hands out addresses between
        /// the DHCP range start and end addresses; with dhcp set to false, staticIpAddress and
        /// subnetMask apply.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiAPModeConfigure(string encryptionKey, WiFiAPEncryption encryption, [MarshalAs(UnmanagedType.U1)] bool dhcp, string dhcpRangeStartAddress, string dhcpRangeEndAddress, string staticIpAddress, string subnetMask);

        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeDisconnect();

        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiAPModeDisable();

        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeReconnect();

        /// <summary>
        /// Puts the client-mode settings back to the device defaults, waiting up to timeout ms.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeSetDefaultValues(int timeout);

        /// <summary>
        /// Gives the client mode a static address, waiting up to timeout ms.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeSetStaticAddress(string ipAddress, string subnetMask, int timeout);

        /// <summary>
        /// Lets the client mode take its address from DHCP, waiting up to timeout ms.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool WiFiClientModeSetDhcpAddress(int timeout);

        /// <summary>
        /// Starts a scan for networks; the networks it finds are read afterwards with
        /// GetWiFiNetworkScanResults.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ScanForWiFiNetworks();

        IWiFiNetwork[] GetWiFiNetworkScanResults();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothEnabled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableBluetooth([MarshalAs(UnmanagedType.U1)] bool enabled);
    }
}
