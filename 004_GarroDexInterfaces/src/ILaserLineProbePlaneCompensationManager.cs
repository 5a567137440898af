/*
 * Declares the steps of a plane-based laser line probe compensation routine. Each step is
 * addressed by the device serial number and returns a one-byte bool. StartCompensation takes the
 * plane and a guidance flag; cancel, reset and okay act on the routine for that serial, and
 * updates, results and completion come back through the three events.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface ILaserLineProbePlaneCompensationManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartCompensation(string garroDexSerialNumber, IPlaneInfo plane, [MarshalAs(UnmanagedType.U1)] bool guidance);

        [return: MarshalAs(UnmanagedType.U1)]
        bool CancelCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool ResetCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool OkayCompensation(string garroDexSerialNumber);

        event EventHandler<LaserLineProbePlaneCompensationResultsEventArgs> LaserLineProbePlaneCompensationResults;
        event EventHandler<LaserLineProbePlaneCompensationUpdateEventArgs> LaserLineProbePlaneCompensationUpdate;
        event EventHandler<LaserLineProbePlaneCompensationCompleteEventArgs> LaserLineProbePlaneCompensationCompleted;
    }
}
