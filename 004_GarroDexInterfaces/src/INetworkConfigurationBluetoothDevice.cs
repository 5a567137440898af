/*
 * Describes a Bluetooth-reachable device by serial number, COM port and connection id, with
 * queries for its Bluetooth and Ethernet LAN capabilities. Every bool, whether a property or a
 * method result, is marshalled as one byte.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface INetworkConfigurationBluetoothDevice
    {
        string SerialNumber { get; set; }
        bool IsRegistryDefined { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        string COMPort { get; set; }
        int ConnectionId { get; set; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBluetoothEnabled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANSupported();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEthernetLANModeEnabled();
        IEthernetNetworkInfo GetEthernetLANInfo();
    }
}
