using GarviTor.GPS.DataStructures;
using System;
using System.Collections.Generic;

namespace GarviTor.GPS.GPSFileReaders
{
    public interface IGpsTrajectoryFileReader
    {
        /// <summary>
        /// Read Gps data (dd.dddd no image ids etc) from given file path
        /// </summary>
        bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage);
        /// <summary>
        /// Returns false with a message in errorMessage when the file is missing, empty or laid out
        /// wrongly.
        /// </summary>
        bool IsValidFormat(string filePath, out string errorMessage);
    }
}
