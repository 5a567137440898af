using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class LlpPlaneCompensationManagerImplementer
    {
        public virtual bool CancelCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelCompensation), garroDexSerialNumber);
        }

        public virtual bool OkayCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(OkayCompensation), garroDexSerialNumber);
        }

        public virtual bool ResetCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(ResetCompensation), garroDexSerialNumber);
        }

        public virtual bool StartCompensation(string garroDexSerialNumber, IPlaneInfo plane, bool guidance)
        {
            return the_api.Command(nameof(StartCompensation), garroDexSerialNumber, plane, guidance);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(PlaneCompensationCompletedCallback), new PlaneCompensationCompletedCallback(FireOnLaserLineProbePlaneCompensationCompleted));
        }
    }
}
