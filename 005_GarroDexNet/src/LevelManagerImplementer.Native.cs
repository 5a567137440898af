using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class LevelManagerImplementer
    {
        public virtual bool StartLevelRoutine(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartLevelRoutine), garroDexSerialNumber);
        }

        public virtual bool StopLevelRoutine(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StopLevelRoutine), garroDexSerialNumber);
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            the_api.RegisterCallback(nameof(LevelUpdateCallback), new LevelUpdateCallback(FireOnLevelUpdate));
        }
    }
}
