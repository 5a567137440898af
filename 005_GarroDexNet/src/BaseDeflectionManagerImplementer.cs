/*
 * Runs one arm's base deflection routine through the shared driver API: start and stop send their
 * own method name and the arm's serial number as a command and return whether it was carried out.
 * The two events carry readings and points taken, but nothing in this class raises them.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// Base deflection routine of one arm: the driver runs it and reports each reading and each
    /// point taken.
    /// </summary>
    internal class BaseDeflectionManagerImplementer : IBaseDeflectionManager
    {
        private GarroDexApiSingleton the_api;

        internal BaseDeflectionManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
        }

        /// <summary>
        /// Leaves the_api null, so start and stop work only after the API constructor or in an
        /// override.
        /// </summary>
        internal BaseDeflectionManagerImplementer()
        {
        }

        public virtual event EventHandler<BaseDeflectionUpdateEventArgs> BaseDeflectionUpdate;
        public virtual event EventHandler<BaseDeflectionPointTakenEventArgs> BaseDeflectionPointTaken;

        public virtual bool StartBaseDeflection(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StartBaseDeflection), garroDexSerialNumber);
        }

        public virtual bool StopBaseDeflection(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(StopBaseDeflection), garroDexSerialNumber);
        }
    }
}
