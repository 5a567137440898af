using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class TiltManagerImplementer
    {
        public virtual bool ResetTiltRoutine(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(ResetTiltRoutine), garroDexSerialNumber);
        }

        public virtual bool StartTiltRoutine(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartTiltRoutine), garroDexSerialNumber);
        }

        public virtual bool StopTiltRoutine(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StopTiltRoutine), garroDexSerialNumber);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(TiltUpdateCallback), new TiltUpdateCallback(FireOnTiltUpdate));
        }
    }
}
