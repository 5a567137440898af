/*
 * Carries the outcome of a laser line probe settings update: the serial number given at
 * construction and a success flag. Neither value can change afterwards, since both properties have
 * only a getter.
 */
using System;

namespace GarroDex.Interfaces
{
    public class AutoLaserLineProbeSettingsUpdateEventArgs : EventArgs
    {
        private string serial_number;
        private bool p_success;

        public AutoLaserLineProbeSettingsUpdateEventArgs(
            string garroDexSerialNumber,
            bool success)
        {
            serial_number = garroDexSerialNumber;
            p_success = success;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }
        public bool Success
        {
            get
            {
                return p_success;
            }

        }
    }
}
