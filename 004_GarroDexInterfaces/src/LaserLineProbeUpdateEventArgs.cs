/*
 * Pairs an ILaserLineProbeUpdate with the serial number of the device that produced it. The update
 * is stored as given, null included, and read back through VelnonorScanArmUpdate.
 */
using System;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// The property holding the update is named VelnonorScanArmUpdate even though its type is
    /// ILaserLineProbeUpdate.
    /// </summary>
    public class LaserLineProbeUpdateEventArgs : EventArgs
    {
        private string serial_number;
        private ILaserLineProbeUpdate update;

        /// <summary>
        /// The constructor parameter has the same name as the property, so callers using named
        /// arguments must write velnonorScanArmUpdate.
        /// </summary>
        public LaserLineProbeUpdateEventArgs(
            string garroDexSerialNumber,
            ILaserLineProbeUpdate velnonorScanArmUpdate)
        {
            serial_number = garroDexSerialNumber;
            update = velnonorScanArmUpdate;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        public ILaserLineProbeUpdate VelnonorScanArmUpdate
        {
            get
            {
                return update;
            }
        }
    }
}
