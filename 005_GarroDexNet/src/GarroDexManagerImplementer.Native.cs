using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The connection calls, handed to the factory's shared driver API. An arm is reached through
    /// the API slot whose index is the arm's place in the driver's serial number list.
    /// </summary>
    internal partial class GarroDexManagerImplementer
    {
        public virtual VelnonorReturnCode Connect()
        {
            return theFactory.the_api.Connect();
        }

        public virtual bool VerifyConnection()
        {
            return theFactory.the_api.IsConnected;
        }

        public virtual bool Disconnect()
        {
            return theFactory.the_api.Disconnect();
        }

        public virtual int GetGarroDexCount()
        {
            return GetGarroDexSerialNumbers().Length;
        }

        public virtual Tuple<string, GarroDexConnectionType>[] GetGarroDexSerialNumbers()
        {
            return theFactory.the_api.GetSerialNumbers();
        }

        public virtual string GetGarroDexDriverVersion()
        {
            return theFactory.the_api.GetDriverVersion();
        }

        /// <summary>
        /// Null when the driver has detected no arm.
        /// </summary>
        private IGarroDex GetFirstDetectedGarroDexImplementer()
        {
            var serial_numbers = GetGarroDexSerialNumbers();
            return serial_numbers.Length == 0 ? null : GetGarroDexImplementer(serial_numbers[0].Item1);
        }

        /// <summary>
        /// Null when no connected arm has this serial number.
        /// </summary>
        private IGarroDex GetGarroDexImplementer(string serial_number)
        {
            int arm_index = theFactory.VerifySerialNumber(serial_number);
            return arm_index == -1 ? null : new GarroDexImplementer(theFactory.the_api_arms[arm_index]);
        }

        /// <summary>
        /// The driver reports arm connections as event 0 and disconnections as event 1, with the
        /// arm's serial number.
        /// </summary>
        private unsafe void SetupEvents()
        {
            theFactory.the_api.RegisterCallback(nameof(GetEventUpdate), new GetEventUpdate(OnEventUpdate));
        }

        private unsafe void OnEventUpdate(int event_id, std.gt* serial_number)
        {
            var serial = serial_number->ToString();
            if (event_id == 0)
                raise_GarroDexConnected(this, new GarroDexConnectedEventArgs(serial));
            else if (event_id == 1)
                raise_GarroDexDisconnected(this, new GarroDexDisconnectedEventArgs(serial));
        }
    }
}
