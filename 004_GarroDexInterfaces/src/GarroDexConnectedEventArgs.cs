/*
 * Announces a connection by carrying only the serial number of the connected device, set once in
 * the constructor and never changed.
 */
using System;

namespace GarroDex.Interfaces
{
    public class GarroDexConnectedEventArgs : EventArgs
    {
        private string serial_number;

        public GarroDexConnectedEventArgs(
            string garroDexSerialNumber)
        {
            serial_number = garroDexSerialNumber;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }
    }
}
