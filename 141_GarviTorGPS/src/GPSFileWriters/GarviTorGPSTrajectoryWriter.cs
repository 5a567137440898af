using GarviTor.GPS.DataStructures;

using System.Collections.Generic;
using System.IO;


namespace GarviTor.GPS.GPSFileWriters
{
    /// <summary>
    /// Class for writing GPS Trajectories in proc format.
    /// </summary>
    public class GarviTorGPSTrajectoryWriter : IGPSTrajectoryFileWriter
    {
        /// <summary>
        /// Writes the raw GPS trajectory to the format {time},{longitude},{latitude},{altitude},{accuracy}
        /// </summary>
        /// <param name="filePath">The file to write to</param>
        /// <param name="gpsTrajectoryPoints">The gps data</param>
        /// <param name="errorMessage">An error message if there was a problem</param>
        /// <returns>True if writes successfully, else false</returns>
        public bool WriteStandardFormatFile(string filePath, IEnumerable<GpsTrajectoryLLAData> gpsTrajectoryPoints,
            out string errorMessage)
        {
            errorMessage = "";
            try
            {
                //Create folder if not already exists
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            catch
            {
                errorMessage = @"Cannot create output folder.";
                return false;
            }
            try
            {
                // CreateText overwrites an existing file, so a failure partway leaves a truncated
                // file behind.
                using (StreamWriter file = File.CreateText(filePath))
                {
                    foreach (GpsTrajectoryLLAData positionAndTime in gpsTrajectoryPoints)
                    {
                        // Columns are time, longitude, latitude, altitude, accuracy; longitude
                        // precedes latitude, unlike the constructor's order.
                        file.WriteLine(System.FormattableString.Invariant(
                            $@"{positionAndTime.Timestamp},{positionAndTime.LLA.Longitude},{positionAndTime.LLA.Latitude},{positionAndTime.LLA.Altitude},{positionAndTime.Accuracy}"));
                    }
                }
            }
            catch(System.Exception ex)
            {
                errorMessage = @"Error trying to write GPS data: " + ex.Message;
                return false;
            }
            return true;
        }
    }
}
