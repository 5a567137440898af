using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class UserCompensationManagerImplementer
    {
        public virtual bool CancelUserCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelUserCompensation), garroDexSerialNumber);
        }

        public virtual bool DisableUserCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(DisableUserCompensation), garroDexSerialNumber);
        }

        public virtual bool SaveUserCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(SaveUserCompensation), garroDexSerialNumber);
        }

        public virtual bool StartUserCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartUserCompensation), garroDexSerialNumber);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(UserCompensationCompletedCallback), new UserCompensationCompletedCallback(FireOnUserCompensationCompleted));
            the_api.RegisterCallback(nameof(UserCompensationErrorCallback), new UserCompensationErrorCallback(FireOnUserCompensationError));
            the_api.RegisterCallback(nameof(UserCompensationUpdateCallback), new UserCompensationUpdateCallback(FireOnUserCompensationUpdate));
        }
    }
}
