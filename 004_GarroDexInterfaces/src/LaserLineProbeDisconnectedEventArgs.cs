/*
 * Reports a laser line probe disconnection with the host serial number, the probe's enabled flag
 * and the probe serial number. All three are fixed once constructed.
 */
using System;

namespace GarroDex.Interfaces
{
    public class LaserLineProbeDisconnectedEventArgs : EventArgs
    {
        private string serial_number;
        private bool is_llp_enabled;
        private string llp_serial_number;

        /// <summary>
        /// The two serial parameters are both strings, in first and third position. Passing them in
        /// the wrong order compiles and silently swaps the values that handlers see.
        /// </summary>
        public LaserLineProbeDisconnectedEventArgs(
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
