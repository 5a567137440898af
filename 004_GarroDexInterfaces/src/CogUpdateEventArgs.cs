/*
 * Pairs a serial number with an ICogUpdate payload so a handler can tell which device produced the
 * update. Both references are stored as passed, null included, and have no setters.
 */
using System;

namespace GarroDex.Interfaces
{
    public class CogUpdateEventArgs : EventArgs
    {
        private string serial_number;
        private ICogUpdate cog_update;

        public CogUpdateEventArgs(
            string garroDexSerialNumber,
            ICogUpdate cogUpdate)
        {
            serial_number = garroDexSerialNumber;
            cog_update = cogUpdate;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        public ICogUpdate CogUpdate
        {
            get
            {
                return cog_update;
            }
        }
    }
}
