/*
 * Serves as the entry point for network configuration. It lists host adapters, USB and Bluetooth
 * devices and serial ports, selects the current host adapter, and reads and writes the saved
 * Bluetooth connections as a whole array.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface INetworkConfigurationManager
    {
        INetworkConfigurationHostAdapter[] GetHostAdapterList();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetCurrentHostAdapter(INetworkConfigurationHostAdapter hostAdapter);

        INetworkConfigurationUsbDevice[] GetUsbDeviceList();
        INetworkConfigurationBluetoothDevice[] GetBluetoothDeviceList();
        INetworkConfigurationBluetoothDevice[] GetSavedBluetoothConnections();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetSavedBluetoothConnections(INetworkConfigurationBluetoothDevice[] bluetoothConnections);
        string[] GetSerialPortList();
    }
}
