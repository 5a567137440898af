using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// Lists of host adapters, USB arms and Bluetooth devices, and the saved Bluetooth
    /// connections. Host adapters and Bluetooth devices come from this computer; USB arms from the
    /// driver (the_api).
    /// </summary>
    internal partial class NetworkConfigurationManagerImplementer
    {
        /// <summary>
        /// Paired Bluetooth devices from the registry: BTHENUM from Windows 8 on, BTHPORT before.
        /// Each device carries its token as address and its registry name as description.
        /// </summary>
        public virtual INetworkConfigurationBluetoothDevice[] GetBluetoothDeviceList()
        {
            var names = Environment.OSVersion.Version >= new Version(6, 2)
                ? GetBluetoothDeviceNamesForWindows8()
                : GetBluetoothDeviceNamesForWindows7();

            var devices = new INetworkConfigurationBluetoothDevice[names.Count];
            for (int i = 0; i < names.Count; i++)
            {
                var device = new NetworkConfigurationBluetoothDeviceImplementer(this.the_api);
                device.DeviceAddress = names[i].Item1;
                device.Description = names[i].Item2;
                device.SerialNumber = "";
                device.ConnectionId = -1;
                devices[i] = device;
            }

            return devices;
        }

        /// <summary>
        /// This computer's network adapters. The one the driver uses for networked arms is marked
        /// current.
        /// </summary>
        public virtual INetworkConfigurationHostAdapter[] GetHostAdapterList()
        {
            string current_mac_address;
            the_api.TryRead("CurrentHostAdapter", out current_mac_address);

            var adapters = new List<INetworkConfigurationHostAdapter>();
            foreach (var network_interface in NetworkInterface.GetAllNetworkInterfaces())
            {
                var adapter = new NetworkConfigurationHostAdapterImplementer(this.the_api);
                adapter.AdapterName = network_interface.Name;
                adapter.AdapterDescription = network_interface.Description;
                adapter.NetworkInterfaceType = ToVelnonorNetworkInterfaceType(network_interface.NetworkInterfaceType);
                adapter.MACAddress = network_interface.GetPhysicalAddress().ToString();
                adapter.OperationalStatus = network_interface.OperationalStatus;
                adapter.IsCurrentAdapter = adapter.MACAddress == current_mac_address;
                adapters.Add(adapter);
            }

            return adapters.ToArray();
        }

        public virtual INetworkConfigurationUsbDevice[] GetUsbDeviceList()
        {
            INetworkConfigurationUsbDevice[] value;
            the_api.TryRead(nameof(GetUsbDeviceList), out value);
            return value ?? new INetworkConfigurationUsbDevice[0];
        }

        /// <summary>
        /// Same as SetCurrentHostAdapter(true) on the adapter itself.
        /// </summary>
        public virtual bool SetCurrentHostAdapter(INetworkConfigurationHostAdapter hostAdapter)
        {
            return hostAdapter.SetCurrentHostAdapter(true);
        }

        /// <summary>
        /// Writes the file GetSavedBluetoothConnections reads: the device count and the value count
        /// per device (the address line and the "****" marker, which the COM port follows), then per
        /// device its address, marker, COM port and registry flag.
        /// </summary>
        public virtual bool SetSavedBluetoothConnections(INetworkConfigurationBluetoothDevice[] bluetoothConnections)
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appData += "\\VelnonorBlueToothConfig\\VelnonorBlueToothConnect.txt";

            var lines = new List<string> { bluetoothConnections.Length.ToString(), "2" };
            foreach (var device in bluetoothConnections)
            {
                var bluetooth_device = device as NetworkConfigurationBluetoothDeviceImplementer;
                lines.Add(bluetooth_device != null ? bluetooth_device.DeviceAddress : "");
                lines.Add("****");
                lines.Add(device.COMPort);
                lines.Add(device.IsRegistryDefined ? "checked" : "unchecked");
            }

            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(appData));
                System.IO.File.WriteAllLines(appData, lines);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private static VelnonorNetworkInterfaceType ToVelnonorNetworkInterfaceType(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Ethernet:
                    return VelnonorNetworkInterfaceType.Ethernet;
                case NetworkInterfaceType.GigabitEthernet:
                    return VelnonorNetworkInterfaceType.GigabitEthernet;
                case NetworkInterfaceType.Wireless80211:
                    return VelnonorNetworkInterfaceType.Wireless80211;
                default:
                    return VelnonorNetworkInterfaceType.Other;
            }
        }
    }
}
