/*
 * Pairs an IGarroDexUpdate payload with its source serial number, so subscribers handling several
 * devices can route each update to the right one.
 */
using System;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// Update Event Args, containing serial number of originating GarroDex.
    /// </summary>
    public class GarroDexUpdateEventArgs : EventArgs
    {
        private string serial_number;
        private IGarroDexUpdate update;

        /// <summary>
        /// Both arguments are stored without checks, so a null update reaches handlers as null
        /// through GarroDexUpdate.
        /// </summary>
        public GarroDexUpdateEventArgs(
            string garroDexSerialNumber,
            IGarroDexUpdate garroDexUpdate)
        {
            serial_number = garroDexSerialNumber;
            update = garroDexUpdate;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        public IGarroDexUpdate GarroDexUpdate
        {
            get
            {
                return update;
            }
        }
    }
}
