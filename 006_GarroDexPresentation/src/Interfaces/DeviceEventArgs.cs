/*
 * Event arguments that carry a probe id (which may be null), a probe name and a device serial
 * number, all fixed in the constructor and exposed only through read-only properties.
 */
using System;

namespace GarroDex.Presentation.Interfaces
{
    public class DeviceEventArgs : EventArgs
    {
        private readonly int? _probeId;
        private readonly string _probeName;
        private readonly string _deviceSerialNumber;

        public int? ProbeId => _probeId;

        public string ProbeName => _probeName;

        public string DeviceSerialNumber => _deviceSerialNumber;

        public DeviceEventArgs(int? probeId, string probeName, string deviceSerialNumber)
        {
            _probeId = probeId;
            _probeName = probeName;
            _deviceSerialNumber = deviceSerialNumber;
        }
    }
}
