/*
 * Describes the device's access-point mode: connection state, BSSID and SSID, encryption, a DHCP
 * flag, its own address and subnet mask, and the DHCP range bounds.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface IWiFiAPModeStatus
    {
        WiFiAPConnectionStatus ConnectionStatus { get; set; }
        string BSSID { get; set; }
        string SSID { get; set; }
        WiFiAPEncryption Encryption { get; set; }
        bool DHCP { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        string IPAddress { get; set; }
        string SubnetMask { get; set; }
        string DHCPRangeStartAddress { get; set; }
        string DHCPRangeEndAddress { get; set; }
    }
}
