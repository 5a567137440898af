using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class HardProbePlaneCompensationManagerImplementer
    {
        public virtual bool CancelCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelCompensation), garroDexSerialNumber);
        }

        public virtual bool CompleteDataCollection(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CompleteDataCollection), garroDexSerialNumber);
        }

        public virtual IPlaneInfo GetPlaneInfo(string garroDexSerialNumber)
        {
            IPlaneInfo value;
            the_api.TryRead(nameof(GetPlaneInfo), out value, garroDexSerialNumber);
            return value;
        }

        public virtual bool GoBackAPoint(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(GoBackAPoint), garroDexSerialNumber);
        }

        public virtual bool OkayCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(OkayCompensation), garroDexSerialNumber);
        }

        public virtual bool ResetCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(ResetCompensation), garroDexSerialNumber);
        }

        public virtual bool SetPlaneInfo(string garroDexSerialNumber, IPlaneInfo planeInfo)
        {
            return the_api.Command(nameof(SetPlaneInfo), garroDexSerialNumber, planeInfo);
        }

        public virtual bool StartCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartCompensation), garroDexSerialNumber);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(HardProbePlaneCompletedCallback), new HardProbePlaneCompletedCallback(FireOnHardProbePlaneCompensationCompleted));
            the_api.RegisterCallback(nameof(HardProbePlaneErrorCallback), new HardProbePlaneErrorCallback(FireOnHardProbePlaneCompensationErrorMessage));
        }
    }
}
