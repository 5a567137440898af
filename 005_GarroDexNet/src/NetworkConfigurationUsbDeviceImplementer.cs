/*
 * Base configuration record for a device, holding serial number, description, firmware version,
 * model and connection id. The Bluetooth, Ethernet and Wi-Fi records derive from it. Type is the
 * one computed member: it classifies the device from the text of its model enumeration member.
 */
namespace GarroDex.Net
{
    using System;
    using GarroDex.Interfaces;

    internal partial class NetworkConfigurationUsbDeviceImplementer : INetworkConfigurationUsbDevice
    {
        private GarroDexApiSingleton the_api;
        private string serial_number;
        private string description;
        private string firmware_version;
        private GarroDexModel arm_model;
        private int connection_id;

        /// <summary>
        /// Sets the strings empty, the connection id to -1 and the model to Unknown, so a new
        /// record reads as unidentified.
        /// </summary>
        internal NetworkConfigurationUsbDeviceImplementer(GarroDexApiSingleton api)
        {
            this.the_api = api;

            this.serial_number = "";

            this.description = "";

            this.firmware_version = "";

            this.connection_id = -1;

            this.arm_model = GarroDexModel.Unknown;
        }

        /// <summary>
        /// Leaves the fields at their language defaults: null strings, id 0 and the zero value of
        /// the model enumeration.
        /// </summary>
        internal NetworkConfigurationUsbDeviceImplementer()
        {
        }
        
        public virtual String SerialNumber
        {
            get { return this.serial_number; }
            set { this.serial_number = value; }
        }


        public virtual String Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public virtual string FirmwareVersion
        {
            get
            {
                return this.firmware_version;
            }
            set
            {
                firmware_version = value;
            }
        }


        public virtual GarroDexModel ArmModel
        {
            get
            {
                return this.arm_model;
            }
            set
            {
                this.arm_model = value;
            }
        }

        /// <summary>
        /// The wall-mounted models (WallE…, Walle…) are the WallE family; every other model is an arm.
        /// </summary>
        public virtual ArmType Type
        {
            get
            {
                // The comparison ignores case, so any member name starting with Wall in any casing
                // counts as WallE. Unknown does not start with Wall and gives Arm.
                return this.arm_model.ToString().StartsWith("Wall", StringComparison.OrdinalIgnoreCase) ? ArmType.WallE : ArmType.Arm;
            }
        }

        public virtual int ConnectionId
        {
            get
            {
                return this.connection_id;
            }

            set
            {
                this.connection_id = value;
            }
        }
    }
}
