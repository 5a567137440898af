/*
 * Controls user compensation on one device by serial number: start, save, cancel or disable it,
 * each call returning a one-byte bool. Updates, completion, results and errors come back through
 * four events, each with its own argument type.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface IUserCompensationManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartUserCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SaveUserCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool CancelUserCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool DisableUserCompensation(string garroDexSerialNumber);

        event EventHandler<UserCompensationUpdateEventArgs> UserCompensationUpdate;
        event EventHandler<UserCompensationCompleteEventArgs> UserCompensationCompleted;
        event EventHandler<UserCompensationResultsEventArgs> UserCompensationResults;
        event EventHandler<UserCompensationErrorEventArgs> UserCompensationErrorMessage;
    }
}
