/*
 * Reports that a laser line probe was attached, naming both the host device's serial number and
 * the probe's own serial number. The two strings are kept in separate fields, and neither is
 * checked.
 */
using System;

namespace GarroDex.Interfaces
{
    public class LaserLineProbeAttachedEventArgs : EventArgs
    {
        private string serial_number;
        private string llp_serial_number;

        public LaserLineProbeAttachedEventArgs(
            string garroDexSerialNumber,
            string llpSerialNumber)
        {
            serial_number = garroDexSerialNumber;
            llp_serial_number = llpSerialNumber;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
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
