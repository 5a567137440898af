using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class SpatManagerImplementer
    {
        public virtual bool CancelSpat(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelSpat), garroDexSerialNumber);
        }

        public virtual bool StartSpat(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartSpat), garroDexSerialNumber);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(SpatUpdateCallback), new SpatUpdateCallback(FireOnSpatUpdate));
            the_api.RegisterCallback(nameof(SpatCompletedCallback), new SpatCompletedCallback(FireOnSpatCompleted));
            the_api.RegisterCallback(nameof(SpatErrorCallback), new SpatErrorCallback(FireOnSpatError));
        }
    }
}
