/*
 * Describes a button state change for the device with the given serial number. The state and a
 * time stamp are held as plain integers and read back unchanged.
 */
using System;

namespace GarroDex.Interfaces
{
    public class GarroDexButtonStateChangedEventArgs : EventArgs
    {
        private string serial_number;
        private int button_state;
        /// <summary>
        /// The time stamp is an int stored as passed in. No unit or epoch is applied here, so
        /// handlers must interpret it on whatever scale the producer used.
        /// </summary>
        private int time_stamp;

        public GarroDexButtonStateChangedEventArgs(
            string garroDexSerialNumber,
            int buttonState,
            int timeStamp)
        {
            serial_number = garroDexSerialNumber;
            button_state = buttonState;
            time_stamp = timeStamp;
        }

        public string GarroDexSerialNumber
        {
            get
            {
                return serial_number;
            }
        }

        public int ButtonState
        {
            get
            {
                return button_state;
            }
        }

        public int TimeStamp
        {
            get
            {
                return time_stamp;
            }
        }
    }
}
