/*
 * Starts or cancels a SPAT run on one device chosen by serial number. Progress, completion,
 * results and error messages are reported through four separate events.
 */
using System;
using System.Runtime.InteropServices;


namespace GarroDex.Interfaces
{
    public interface ISpatManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartSpat(string garroDexSerialNumber);
        [return: MarshalAs(UnmanagedType.U1)]
        bool CancelSpat(string garroDexSerialNumber);

        event EventHandler<SpatUpdateEventArgs> SpatUpdate;
        event EventHandler<SpatCompleteEventArgs> SpatCompleted;
        event EventHandler<SpatResultsEventArgs> SpatResults;
        event EventHandler<SpatErrorEventArgs> SpatErrorMessage;
    }
}
