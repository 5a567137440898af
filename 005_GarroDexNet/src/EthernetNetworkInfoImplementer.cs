/*
 * Holds one Ethernet network setup for the IEthernetNetworkInfo interface: a DHCP flag and the IP
 * address, subnet mask and gateway as strings. Each value is a plain property that stores and
 * returns whatever it is given, with no parsing or format checking.
 */
using GarroDex.Interfaces;
using System.Runtime.InteropServices;

namespace GarroDex.Net
{
    internal class EthernetNetworkInfoImplementer : IEthernetNetworkInfo
    {

        /// <summary>
        /// DHCP starts off, and the three address strings start empty rather than null, so a reader
        /// gets "" until a setter runs. The setters accept null or any text as given.
        /// </summary>
        internal EthernetNetworkInfoImplementer()
        {
            this.dhcp = false;
            this.ip_address = "";
            this.subnet_mask = "";
            this.gateway = "";

        }

        public virtual bool DHCP
        {
            // U1 makes the bool marshal as a single byte instead of the four-byte Win32 BOOL that
            // bool uses by default.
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
        public virtual string IpAddress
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

        public virtual string Gateway
        {
            get
            {
                return this.gateway;
            }
            set
            {
                this.gateway = value;
            }
        }

        private GarroDexApiSingleton the_api;
        private bool dhcp;
        private string ip_address;
        private string subnet_mask;
        private string gateway;
    }
}
