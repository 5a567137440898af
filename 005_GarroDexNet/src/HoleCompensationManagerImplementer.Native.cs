using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class HoleCompensationManagerImplementer
    {
        public virtual bool CancelCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelCompensation), garroDexSerialNumber);
        }

        public virtual double GetProbeVectorProjectionAngle(double x, double y, double z, double a, double b, double c)
        {
            double value;
            the_api.TryRead(nameof(GetProbeVectorProjectionAngle), out value, x, y, z, a, b, c);
            return value;
        }

        public virtual bool OkayCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(OkayCompensation), garroDexSerialNumber);
        }

        public virtual bool ResetCompensation(string garroDexSerialNumber, bool guidance, bool enableAdapter)
        {
            return the_api.Command(nameof(ResetCompensation), garroDexSerialNumber, guidance, enableAdapter);
        }

        public virtual bool StartCompensation(string garroDexSerialNumber, bool guidance, bool enableAdapter)
        {
            return the_api.Command(nameof(StartCompensation), garroDexSerialNumber, guidance, enableAdapter);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(HoleCompensationCompletedCallback), new HoleCompensationCompletedCallback(FireOnHoleCompensationCompleted));
            the_api.RegisterCallback(nameof(HoleCompensationErrorCallback), new HoleCompensationErrorCallback(FireOnHoleCompensationErrorMessage));
            the_api.RegisterCallback(nameof(HoleCompensationRotationCallback), new HoleCompensationRotationCallback(FireOnHoleCompensation7AxisRotationUpdate));
            the_api.RegisterCallback(nameof(HoleCompensationProbeAdapterUpdateCallback), new HoleCompensationProbeAdapterUpdateCallback(FireOnHoleCompensationProbeAdapterUpdate));
        }
    }
}
