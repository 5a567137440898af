/*
 * Holds the configuration of one Wi-Fi device, extending the USB device record. It adds IP and MAC
 * addresses, signal strength, and two nested status objects for client-mode and access-point-mode
 * state. The API constructor creates the nested objects, and their setters can replace them;
 * callers reach client and access-point details through them. Flags for manual IP addressing and
 * registry definition complete the record.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;

    internal class NetworkConfigurationWiFiDeviceImplementer : NetworkConfigurationUsbDeviceImplementer, INetworkConfigurationWiFiDevice
    {
        private GarroDexApiSingleton the_api;
        private string serial_number;
        private string description;
        private string ip_address;
        private string mac_address;
        private string firmware_version;
        private int rssi;
        private IWiFiClientModeStatus client_connections_status;
        private IWiFiAPModeStatus ap_connections_status;
        private bool is_manual_ip_address;
        private bool is_registry_defined;
        private int connection_id;

        /// <summary>
        /// Creates new client-mode and AP-mode status objects, so both nested properties are
        /// non-null for a record built this way. is_manual_ip_address is not assigned and keeps the
        /// default false.
        /// </summary>
        internal NetworkConfigurationWiFiDeviceImplementer(GarroDexApiSingleton api) : base(api)
        {
            this.the_api = api;
            
            this.serial_number = "";

            this.description = "";
            
            this.ip_address = "";

            this.mac_address = "";

            this.firmware_version = "";
            
            this.rssi = 0;

            this.client_connections_status = new WiFiClientModeStatusImplementer();

            this.ap_connections_status = new WiFiAPModeStatusImplementer();
            
            this.is_registry_defined = false;

            this.connection_id = -1;

        }

        /// <summary>
        /// Here the nested status objects stay null, so code that reads WiFiClientModeStatus or
        /// WiFiAPModeStatus must check for null first.
        /// </summary>
        internal NetworkConfigurationWiFiDeviceImplementer()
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


        /// <summary>
        /// Returned as stored; it is zero until set, with no range check.
        /// </summary>
        public virtual int RSSI
        {
            get
            {
                return this.rssi;
            }
            set
            {
                this.rssi = value;
            }
        }


        public virtual IWiFiClientModeStatus WiFiClientModeStatus
        {
            get
            {
                return this.client_connections_status;
            }
            set
            {
                this.client_connections_status = value;
            }
        }

        public virtual IWiFiAPModeStatus WiFiAPModeStatus
        {
            get
            {
                return this.ap_connections_status;
            }
            set
            {
                this.ap_connections_status = value;
            }
        }

        /// <summary>
        /// Marshalled as a one-byte boolean. It is false from the API constructor and by default
        /// otherwise.
        /// </summary>
        public virtual bool IsRegistryDefined
        {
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

        /// <summary>
        /// Also one byte across interop. Neither constructor sets it, so it starts false.
        /// </summary>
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
