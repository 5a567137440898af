/*
 * Holds the configuration of one Ethernet device, built on the USB device record. It adds IP and
 * MAC address strings and flags for a manually set IP address and for registry definition. Values
 * are stored and returned unchanged; nothing here parses or checks the address formats.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;

    internal class NetworkConfigurationEthernetDeviceImplementer : NetworkConfigurationUsbDeviceImplementer, INetworkConfigurationEthernetDevice
    {
        private GarroDexApiSingleton the_api;
        private string serial_number;
        private string description;
        private string ip_address;
        private string mac_address;
        private string firmware_version;
        private bool is_manual_ip_address;
        private bool is_registry_defined;

        /// <summary>
        /// The base constructor first sets the inherited serial number, description, firmware
        /// version, connection id and model. This body then sets its own strings empty and both
        /// flags false.
        /// </summary>
        internal NetworkConfigurationEthernetDeviceImplementer(GarroDexApiSingleton api) : base(api)
        {
            this.the_api = api;
            
            this.serial_number = "";

            this.description = "";
            
            this.ip_address = "";

            this.mac_address = "";

            this.firmware_version = "";
            
            this.is_registry_defined = false;

            this.is_manual_ip_address = false;
        }

        /// <summary>
        /// The fields stay at their language defaults, so IpAddress and MacAddress return null
        /// until they are assigned.
        /// </summary>
        internal NetworkConfigurationEthernetDeviceImplementer()
        {
        }

        public virtual string IpAddress
        {
            get
            {
                return this.ip_address;
            }
            set
            {
                ip_address = value;
            }
        }


        public virtual string MacAddress
        {
            get
            {
                return this.mac_address;
            }
            set
            {
                mac_address = value;
            }
        }

        public virtual bool IsRegistryDefined
        {
            // The U1 marshalling makes the flag cross an interop boundary as a single byte, one
            // for true and zero for false.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.is_registry_defined;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.is_registry_defined = value;
            }
        }

        public virtual bool IsManualIpAddress
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.is_manual_ip_address;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.is_manual_ip_address = value;
            }
        }
    }
}
