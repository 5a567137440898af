/*
 * Groups networked devices into Ethernet and Wi-Fi arrays in a sequential struct, so field order
 * is the marshaled order.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NetworkConfigurationNetworkedDevices
    {
        public INetworkConfigurationEthernetDevice[] EthernetDevices;
        public INetworkConfigurationWiFiDevice[] WiFiDevices;
    }
}
