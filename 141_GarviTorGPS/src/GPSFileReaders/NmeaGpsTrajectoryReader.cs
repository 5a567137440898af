using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DotSpatial.Utilities.NMEAUtilites;
using GarviTor.GPS.DataStructures;
using GarviTor.Spatial;

namespace GarviTor.GPS.GPSFileReaders
{
    /// <summary>
    /// Responsible for reading the NMEA GPS trajectory file into the GpsTrajectoryLLAData format.
    /// </summary>
    public class NmeaGpsTrajectoryReader : IGpsTrajectoryFileReader
    {
        /// <summary>
        /// When set, accuracy comes from the matching GST sentence and GGA points without one are
        /// dropped.
        /// </summary>
        private readonly bool m_ReadGstData;
        /// <summary>
        /// Passed to GGA parsing to choose ellipsoidal height over orthometric.
        /// </summary>
        private readonly bool m_UseEllipsoidalHeight;

        /// <summary>
        /// Creates a new NmeaGpsTrajectoryReader.
        /// </summary>
        /// <param name="readGstData">If true must include GST data, if false no GST data read.</param>
        /// <param name="useEllipsoidalHeight">If true use the ellipsoidal height (which has been calculated from orthometric and geoid heights), if false, use the orthometric height.</param>
        public NmeaGpsTrajectoryReader(bool readGstData, bool useEllipsoidalHeight)
        {
            m_ReadGstData = readGstData;
            m_UseEllipsoidalHeight = useEllipsoidalHeight;
        }

        /// <summary>
        /// Reads the GPS trajectory file into a list of GpsTrajectoryLLAData.
        /// </summary>
        /// <param name="filePath">The original GPS file, with absolute path (including filename)</param>
        /// <param name="onProgressUpdate">The progress</param>
        /// <param name="gpsTrajectoryPoints">If successful, this is populated with the data points.</param>
        /// <param name="errorMessage">If unsuccessful, then this is the error message to pass if necessary.</param>
        /// <returns>True if successful, else false.</returns>
        public bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage)
        {
            gpsTrajectoryPoints = null;
            if (!IsValidFormat(filePath, out errorMessage))
            {
                // Replaces the specific reason from IsValidFormat with a general message.
                errorMessage = @"GPS data file is not of the correct format.";
                return false;
            }
            try
            {
                onProgressUpdate?.Invoke($@"Loading GPS trajectory...");
                // The query is lazy; each Count and Where below enumerates the lines again.
                IEnumerable<string> inputLines = File.ReadAllLines(filePath).Where(x => x != null);
                if (inputLines == null || inputLines.Count() < 1)
                {
                    errorMessage = @"No data in GPS data file.";
                    return false;
                }
                IEnumerable<string> ggaLines = inputLines.Where(x => x.HasGgaId());
                if (ggaLines == null || ggaLines.Count() < 1)
                {
                    errorMessage = @"No GGA data in data file.";
                    return false;
                }
                // Sentences that fail to parse give null and are silently dropped; Item2 is the
                // HDOP.
                IEnumerable<Tuple<TimedGeoLLADataPoint, double>> ggaValues = ggaLines.Select(x => x.PositionAndHdopFromGgaSentence(m_UseEllipsoidalHeight)).Where(x => x != null);
                if (ggaValues == null || ggaValues.Count() < 1)
                {
                    errorMessage = @"No valid GGA data in data file.";
                    return false;
                }
                // Sized to the GGA count; fewer points are added when GST matching drops some.
                gpsTrajectoryPoints = new List<GpsTrajectoryLLAData>(ggaValues.Count());
                if (m_ReadGstData)
                {
                    IEnumerable<string> gstLines = inputLines.Where(x => x.HasGstId());
                    if (gstLines == null || gstLines.Count() < 1)
                    {
                        errorMessage = @"No GST data in data file.";
                        return false;
                    }
                    // Materialised once so the timestamp list and the index into it refer to the
                    // same order.
                    List<TimedGeoLLADataPoint> gstValues = gstLines.Select(x => x.StandardDeviationsFromGstSentence()).Where(x => x != null).ToList();
                    if (gstValues == null || gstValues.Count() < 1)
                    {
                        errorMessage = @"No valid GST data in data file.";
                        return false;
                    }
                    List<double> gstTimestamps = gstValues.Select(x => x.Timestamp).ToList();
                    foreach (Tuple<TimedGeoLLADataPoint, double> point in ggaValues)
                    {
                        // Exact double equality on timestamps; a GGA time only matches a GST
                        // sentence with the identical value, and the first match wins.
                        int index = gstTimestamps.IndexOf(point.Item1.Timestamp);
                        if (index >= 0)
                        {
                            // The GST result carries a standard deviation in its Altitude field,
                            // used here as accuracy.
                            gpsTrajectoryPoints.Add(new GpsTrajectoryLLAData(point.Item1.LLA.Latitude, point.Item1.LLA.Longitude, point.Item1.LLA.Altitude, point.Item1.Timestamp, gstValues[index].LLA.Altitude));
                        }
                    }
                    // Every GGA point lacked a GST partner, so returning an empty list is treated
                    // as failure.
                    if (gpsTrajectoryPoints.Count() < 1)
                    {
                        errorMessage = @"No GST data matching the GGA data.";
                        return false;
                    }
                }
                else
                {
                    foreach (Tuple<TimedGeoLLADataPoint, double> point in ggaValues)
                    {
                        // Without GST, HDOP is used as the accuracy value.
                        gpsTrajectoryPoints.Add(new GpsTrajectoryLLAData(point.Item1.LLA.Latitude, point.Item1.LLA.Longitude, point.Item1.LLA.Altitude, point.Item1.Timestamp, point.Item2));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                errorMessage = $@"GPS trajectory file read error ({e.Message}).";
                return false;
            }
        }

        /// <summary>
        /// Check that a file exists and is a valid GPS data file.
        /// </summary>
        /// <param name="filePath">The file to check.</param>
        /// <param name="errorMessage">If unsuccessful, then this is the error message to pass if necessary.</param>
        /// <returns>True if the file is a valid GPS data file.</returns>
        /// <remarks>This validation is minimal and only checks things like file exists and contains GGA and GST sentences.</remarks>
        public bool IsValidFormat(string filePath, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = @"No GPS trajectory file specified.";
                return false;
            }
            if (!File.Exists(filePath))
            {
                errorMessage = @"Specified GPS trajectory file does not exist.";
                return false;
            }
            // Only presence of a GGA sentence is checked; its contents are parsed during the read.
            if (!filePath.HasGgaData())
            {
                errorMessage = @"No GGA data in GPS file.";
                return false;
            }
            // GST is only required when this reader was built to read it.
            if (m_ReadGstData && !filePath.HasGstData())
            {
                errorMessage = @"No GST data in GPS file.";
                return false;
            }
            return true;
        }
    }
}
