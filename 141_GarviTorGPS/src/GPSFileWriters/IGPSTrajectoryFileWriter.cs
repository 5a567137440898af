using GarviTor.GPS.DataStructures;
using System.Collections.Generic;

namespace GarviTor.GPS.GPSFileWriters
{
    /// <summary>
    /// Contract for writing trajectory points to a file; failures are reported through the return
    /// value and errorMessage.
    /// </summary>
    public interface IGPSTrajectoryFileWriter
    {
        /// <summary>
        /// write gps data (dd.dddd no image ids etc) to given file path
        /// </summary>
        bool WriteStandardFormatFile(string filePath, IEnumerable<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage);
    }
}
