using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// Status of the device as a WiFi client. Encryption reuses SecurityType, unlike the AP side,
    /// which has its own enum.
    /// </summary>
    public interface IWiFiClientModeStatus
    {
        WiFiClientConnectionStatus ConnectionStatus { get; set; }
        string BSSID { get; set; }
        string SSID { get; set; }
        int RSSI { get; set; }
        SecurityType Encryption { get; set; }
        bool DHCP { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        string StaticIpAddress { get; set; } // Only used when DHCP is not enabled
        string SubnetMask { get; set; } // Only used when DHCP is not enabled
    }
}
