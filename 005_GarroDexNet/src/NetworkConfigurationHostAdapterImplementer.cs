/*
 * Describes one host network adapter: its name, description, interface type, MAC address,
 * operational status and whether it is the current adapter. Each property reads or writes its
 * backing field directly, so readers see exactly what a caller stored. Operational status uses the
 * System.Net.NetworkInformation enumeration, while interface type uses the library's own
 * enumeration.
 */
namespace GarroDex.Net
{
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;
    using System.Net.NetworkInformation;

    internal partial class NetworkConfigurationHostAdapterImplementer : INetworkConfigurationHostAdapter
    {
        private GarroDexApiSingleton the_api;
        private string adapter_name;
        private string adapter_description;
        private VelnonorNetworkInterfaceType network_interface_type;
        private string mac_address;
        private OperationalStatus operational_status;
        private bool is_current;

        /// <summary>
        /// A new adapter starts empty and inactive: empty strings, type Unknown, status NotPresent
        /// and not current, until a caller fills in real values.
        /// </summary>
        internal NetworkConfigurationHostAdapterImplementer(GarroDexApiSingleton api)
        {
            this.the_api = api;
            this.adapter_name = "";
            this.adapter_description = "";
            this.network_interface_type = VelnonorNetworkInterfaceType.Unknown; 
            this.mac_address = "";
            this.operational_status = OperationalStatus.NotPresent;
            this.is_current = false;
        }

        /// <summary>
        /// This constructor skips those defaults, leaving null strings, false, and the zero value
        /// of each enumeration.
        /// </summary>
        internal NetworkConfigurationHostAdapterImplementer()
        {
        }

        public virtual string AdapterName
        {
            get
            {
                return this.adapter_name;
            }
            set
            {
                this.adapter_name = value;
            }
        }

        public virtual string AdapterDescription
        {
            get
            {
                return this.adapter_description;
            }
            set
            {
                this.adapter_description = value;
            }
        }

        public virtual VelnonorNetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                return this.network_interface_type;
            }
            set
            {
                this.network_interface_type = value;
            }
        }

        public virtual string MACAddress
        {
            get
            {
                return this.mac_address;
            }
            set
            {
                this.mac_address = value;
            }
        }

        /// <summary>
        /// The flag is marshalled as a one-byte boolean, like the other flags in this namespace.
        /// </summary>
        public virtual bool IsCurrentAdapter
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.is_current;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.is_current = value;
            }
        }

        /// <summary>
        /// The property has the same name as its type, so inside this class
        /// OperationalStatus.NotPresent still resolves to the enumeration member.
        /// </summary>
        public virtual OperationalStatus OperationalStatus
        { 
            get
            {
                return this.operational_status;
            }

            set
            {
                this.operational_status = value;
            }
        }
    }
}
