/*
 * Holds access-point-mode Wi-Fi settings: connection status, BSSID, SSID, encryption, DHCP flag,
 * IP address, subnet mask and the DHCP address range. All properties store and return values
 * unchanged. Addresses are plain strings with no format checks.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;

    internal class WiFiAPModeStatusImplementer : IWiFiAPModeStatus
    {
        private WiFiAPConnectionStatus connection_status;
        private string bssid;
        private string ssid;
        private int rssi;
        private WiFiAPEncryption encryption;
        private bool dhcp;
        private string ip_address;
        private string subnet_mask;
        private string start_address;
        private string end_address;

        /// <summary>
        /// Starts as Unavailable with WPA pre-shared-key encryption, DHCP off and every string
        /// empty. This is the only constructor, so every instance begins with these values.
        /// </summary>
        internal WiFiAPModeStatusImplementer()
        {
            this.connection_status = WiFiAPConnectionStatus.Unavailable;

            this.bssid = "";

            this.ssid = "";

            this.encryption = WiFiAPEncryption.WpaPreSharedKey;

            this.dhcp = false;

            this.ip_address = "";

            this.subnet_mask = "";

            this.start_address = "";

            this.end_address = "";
        }

        /// <summary>
        /// Reads Unavailable until a caller sets another status.
        /// </summary>
        public virtual WiFiAPConnectionStatus ConnectionStatus
        {
            get
            {
                return this.connection_status;
            }
            set
            {
                this.connection_status = value;
            }
        }


        public virtual string BSSID
        {
            get
            {
                return this.bssid;
            }
            set
            {
                this.bssid = value;
            }
        }

        public virtual string SSID
        {
            get
            {
                return this.ssid;
            }
            set
            {
                this.ssid = value;
            }
        }

        public virtual WiFiAPEncryption Encryption
        {
            get
            {
                return this.encryption;
            }
            set
            {
                this.encryption = value;
            }
        }

        /// <summary>
        /// Marshalled as a one-byte boolean. The range properties are separate fields and are not
        /// cleared when this is turned off.
        /// </summary>
        public virtual bool DHCP
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.dhcp;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.dhcp = value;
            }
        }


        public virtual string IPAddress
        {
            get
            {
                return this.ip_address;
            }
            set
            {
                this.ip_address = value;
            }
        }
        
        public virtual string SubnetMask
        {
            get
            {
                return this.subnet_mask;
            }
            set
            {
                this.subnet_mask = value;
            }
        }

        /// <summary>
        /// The first and last addresses of the DHCP range are kept as separate strings. Nothing
        /// checks that the start comes before the end or that both lie in the subnet given by
        /// IPAddress and SubnetMask.
        /// </summary>
        public virtual string DHCPRangeStartAddress
        {
            get
            {
                return this.start_address;
            }
            set
            {
                this.start_address = value;
            }
        }

        public virtual string DHCPRangeEndAddress
        {
            get
            { 
                return this.end_address;
            }
            set
            {
                this.end_address = value;
            }
        }
    }

}
