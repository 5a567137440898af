/*
 * Carries only the serial number for a VelnonorEightAxis disconnect notice. It is set in the
 * constructor and has no setter afterwards.
 */
using System;

namespace GarroDex.Interfaces
{
    public class VelnonorEightAxisDisconnectedEventArgs : EventArgs
    {
        string serialNumber;

        public VelnonorEightAxisDisconnectedEventArgs(string garroDexSerialNumber)
        {
            this.serialNumber = garroDexSerialNumber;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serialNumber;
            }
        }
    }
}
