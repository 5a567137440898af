/*
 * Reports a laser line probe connection with the host serial number, the probe serial number and
 * whether the probe is enabled. All three are read-only after construction.
 */
using System;

namespace GarroDex.Interfaces
{
    public class LaserLineProbeConnectedEventArgs : EventArgs
    {
        private string serial_number;
        private bool is_llp_enabled;
        private string llp_serial_number;

        /// <summary>
        /// The arguments are ordered host serial, enabled flag, probe serial. Both serials are
        /// strings, so swapping them still compiles and silently misreports which serial is which.
        /// </summary>
        public LaserLineProbeConnectedEventArgs(
            string garroDexSerialNumber,
            bool isLlpEnabled,
            string llpSerialNumber)
        {
            serial_number = garroDexSerialNumber;
            is_llp_enabled = isLlpEnabled;
            llp_serial_number = llpSerialNumber;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        public bool IsLlpEnabled
        {
            get
            {
                return is_llp_enabled;
            }
        }

        public string LlpSerialNumber
        {
            get
            {
                return llp_serial_number;
            }
        }
    }
}
