/*
 * Describes one Wi-Fi network by BSSID, SSID, signal strength and security type, using the same
 * security enumeration as the client-mode status.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;

    internal class WiFiNetworkImplementer : IWiFiNetwork
    {
        private string bssid;
        private string ssid;
        private int rssi;
        private SecurityType encryption;

        /// <summary>
        /// Strings start empty and security NotSecured; RSSI is not assigned and reads 0 until set.
        /// </summary>
        internal WiFiNetworkImplementer() 
        {
            this.bssid = "";

            this.ssid = "";

            this.encryption = SecurityType.NotSecured;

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

        /// <summary>
        /// Stored exactly as given, with no range or sign check.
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

        /// <summary>
        /// NotSecured until a caller sets another value.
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
    }

}
