/*
 * Holds the configuration of one Bluetooth device. It extends the USB device record with a device
 * address, a COM port name and a registry-defined flag. These are plain read-write properties with
 * no validation.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;

    internal class NetworkConfigurationBluetoothDeviceImplementer : NetworkConfigurationUsbDeviceImplementer, INetworkConfigurationBluetoothDevice
    {
        private GarroDexApiSingleton the_api;
        private string serial_number;
        private string device_address;
        private bool registry_defined;
        private string com_port;
        private int connection_id;

        /// <summary>
        /// The base constructor runs first, so the inherited values start as empty strings, -1 and
        /// Unknown. This body then sets its own strings empty, the flag false and the id to -1.
        /// </summary>
        internal NetworkConfigurationBluetoothDeviceImplementer(GarroDexApiSingleton api)
            : base(api)
        {
            this.the_api = api;

            this.serial_number = "";

            this.device_address = "";

            this.registry_defined = false;

            this.com_port = "";

            this.connection_id = -1;
        }

        /// <summary>
        /// Every field stays at its language default, so the string properties return null rather
        /// than empty until they are set.
        /// </summary>
        internal NetworkConfigurationBluetoothDeviceImplementer()
        {
        }

        public virtual string DeviceAddress
        {
            get
            {
                return this.device_address;
            }
            set
            {
                device_address = value;
            }
        }

        public virtual string COMPort
        {
            get
            {
                return this.com_port;
            }
            set
            {
                com_port = value;
            }
        }


        public virtual bool IsRegistryDefined
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.registry_defined;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.registry_defined = value;
            }

        }
    }
}
