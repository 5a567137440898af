/*
 * Pairs a serial number with an IColorLaserLineProbeUpdate so a handler knows which device sent
 * the color laser line probe data.
 */
using System;

namespace GarroDex.Interfaces
{
    public class ColorLaserLineProbeUpdateEventArgs : EventArgs
    {
        private string serial_number;
        private IColorLaserLineProbeUpdate update;

        public ColorLaserLineProbeUpdateEventArgs(
            string garroDexSerialNumber,
            IColorLaserLineProbeUpdate colorLlpUpdate)
        {
            serial_number = garroDexSerialNumber;
            update = colorLlpUpdate;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        /// <summary>
        /// The property is named ColorLlpUpdate while the field is named update. Both refer to the
        /// reference given at construction, which is returned unchanged.
        /// </summary>
        public IColorLaserLineProbeUpdate ColorLlpUpdate
        {
            get
            {
                return update;
            }
        }
    }
}
