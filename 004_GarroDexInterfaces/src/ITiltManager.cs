/*
 * Starts, stops and resets a tilt routine on a device chosen by serial number, each call returning
 * a one-byte bool. Progress arrives through the TiltUpdate event.
 */
using System;
using System.Runtime.InteropServices;


namespace GarroDex.Interfaces
{
    public interface ITiltManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartTiltRoutine(string garroDexSerialNumber);
        [return: MarshalAs(UnmanagedType.U1)]
        bool StopTiltRoutine(string garroDexSerialNumber);
        [return: MarshalAs(UnmanagedType.U1)]
        bool ResetTiltRoutine(string garroDexSerialNumber);

        event EventHandler<TiltUpdateEventArgs> TiltUpdate;
    }
}
