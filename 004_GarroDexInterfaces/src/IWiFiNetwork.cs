/*
 * Identifies one Wi-Fi network by BSSID and SSID, with its RSSI and security type.
 */
namespace GarroDex.Interfaces
{
    public interface IWiFiNetwork
    {
        string BSSID { get; set; }
        string SSID { get; set; }
        int RSSI { get; set; }
        SecurityType Encryption { get; set; }
    }
}
