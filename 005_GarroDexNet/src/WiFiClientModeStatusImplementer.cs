/*
 * Holds client-mode Wi-Fi state: connection status, BSSID, SSID, signal strength, security type,
 * DHCP flag, static IP address and subnet mask. Each property reads or writes its field directly.
 */
namespace GarroDex.Net
{
    using System;
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;

    internal class WiFiClientModeStatusImplementer : IWiFiClientModeStatus
    {
        private WiFiClientConnectionStatus connection_status;
        private String bssid;
        private String ssid;
        private int rssi;
        private SecurityType encryption;
        private bool dhcp;
        private String ip_address;
        private String subnet_mask;

        /// <summary>
        /// Starts Unavailable and NotSecured, with DHCP off and empty strings; RSSI is not assigned
        /// and reads 0. This is the only constructor, and the Wi-Fi device record uses it for its
        /// client-mode status.
        /// </summary>
        internal WiFiClientModeStatusImplementer()
        {
            this.connection_status = WiFiClientConnectionStatus.Unavailable;

            this.bssid = "";

            this.ssid = "";

            this.encryption = SecurityType.NotSecured;

            this.dhcp = false;

            this.ip_address = "";

            this.subnet_mask = "";
        }

        public virtual WiFiClientConnectionStatus ConnectionStatus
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


        public virtual String BSSID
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

        public virtual String SSID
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

        /// <summary>
        /// Uses the same SecurityType enumeration as WiFiNetworkImplementer and
        /// NetworkSecurityImplementer, unlike the AP-mode status, which has its own encryption
        /// enumeration.
        /// </summary>
        public virtual SecurityType Encryption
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
        /// Marshalled as a one-byte boolean, independent of the static address below.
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


        /// <summary>
        /// Backed by the ip_address field. It is kept whatever the DHCP flag says, so an address
        /// set earlier survives switching DHCP on.
        /// </summary>
        public virtual String StaticIpAddress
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

        public virtual String SubnetMask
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
    }

}
