using System;
using GarviTor.Utilities.FileHandling;
using System.Collections.Generic;
using System.Globalization;


namespace GarviTor.GPS.GPSFileReaders
{
    using System.IO;
    using System.Linq;
    using GarviTor.GPS.DataStructures;

    /// <summary>
    /// Responsible for reading the GPS trajectory file into the GpsTrajectoryLLAData format.
    /// </summary>
    public class GarviTorGPSTrajectoryReader : IGpsTrajectoryFileReader
    {
        /// <summary>
        /// Checks if a GPS data file is valid.
        /// </summary>
        /// <param name="filePath">The file path to check</param>
        /// <param name="errorMessage">An error message if not valid</param>
        /// <returns>True if the file is a valid GarviTor GPS data file, else false</returns>
        public bool IsValidFormat(string filePath, out string errorMessage)
        {
            errorMessage = @"";
            if (!FileUtilities.ValidateFileForReading(filePath, @"GPS data file", out errorMessage))
            {
                return false;
            }
            // ReadAllLines never returns nulls, so the filter and the null test keep nothing out;
            // only an empty file is caught.
            IEnumerable<string> lines = File.ReadAllLines(filePath).Where(x => x != null);
            // Unlike Read, this method has no try block, so a read failure after validation throws
            // to the caller.
            if (lines == null || lines.Count() < 1)
            {
                errorMessage = @"GPS trajectory file data contains no data.";
                return false;
            }
            IEnumerable<string[]> splitLines = lines.Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries));
            // Every line must have exactly five non-empty fields; there is no header row.
            if (splitLines.Any(x => x.Length != s_ElementsPerLine))
            {
                errorMessage = @"GPS trajectory file data not in correct format (wrong number of columns).";
                return false;
            }
            //Test one line
            ParseALine(splitLines.ElementAt(0), out bool success);
            if (!success)
            {
                errorMessage = @"GPS trajectory file data not in correct format (data format).";
                return false;
            }
            return true;
        }

        private void ParseALine(string[] line, out bool success)
        {
            // Wrapper for validation that discards the parsed values.
            success = ParseALine(line, out _, out _, out _, out _, out _);
        }

        private GpsTrajectoryLLAData ParseALine(string[] line)
        {
            // Throws so a bad line inside the LINQ chain aborts the whole read and surfaces
            // through its catch.
            if (!ParseALine(line, out double time, out double latitude,
                out double longitude, out double altitude, out double accuracy)
            )
            {
                throw new FormatException(@"GPS trajectory file data not in correct format(data format).");
            }
            return new GpsTrajectoryLLAData(latitude, longitude, altitude, time, accuracy);
        }

        /// <summary>
        /// Outputs are zeroed first so they are defined when parsing fails partway.
        /// </summary>
        private bool ParseALine(string[] line, out double time, out double latitude, out double longitude,
            out double altitude, out double accuracy)
        {
            time = 0.0;
            latitude = 0.0;
            longitude = 0.0;
            altitude = 0.0;
            accuracy = 0.0;
            try
            {
                // Column order matches what GarviTorGPSTrajectoryWriter writes: time, longitude,
                // latitude, altitude, accuracy.
                time = double.Parse(line[s_IndexOfTime], CultureInfo.InvariantCulture);
                latitude = double.Parse(line[s_IndexOfLatitude], CultureInfo.InvariantCulture);
                longitude = double.Parse(line[s_IndexOfLongitude], CultureInfo.InvariantCulture);
                altitude = double.Parse(line[s_IndexOfAltitude], CultureInfo.InvariantCulture);
                accuracy = double.Parse(line[s_IndexOfAccuracy], CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the GPS trajectory .proc file into a list of GpsTrajectoryLLAData.
        /// </summary>
        /// <param name="filePath">The original GPS file, with absolute path (including filename)</param>
        /// <param name="onProgressUpdate">The progress</param>
        /// <param name="gpsTrajectoryPoints">If successful, this is populated with the data points.</param>
        /// <param name="errorMessage">If unsuccessful, then this is the error message to pass if necessary.</param>
        /// <returns>True if successful, else false.</returns>
        public bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints,
            out string errorMessage)
        {
            gpsTrajectoryPoints = null;
            // Validation reads the file once; the read below reads it again.
            if (!IsValidFormat(filePath, out errorMessage))
            {
                return false;
            }
            try
            {
                onProgressUpdate?.Invoke($@"Loading GPS trajectory...");
                // The first ToList forces the split before parsing; the file is read a second
                // time.
                gpsTrajectoryPoints = File.ReadAllLines(filePath).Where(x => x != null).Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries)).ToList().Select(x => ParseALine(x)).ToList();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $@"GPS trajectory file read error ({ex.Message}).";
                return false;
            }
        }

        private const char s_FileDelimiter = ',';
        private const int s_IndexOfTime = 0;
        /// <summary>
        /// Longitude precedes latitude, matching the writer's column order.
        /// </summary>
        private const int s_IndexOfLongitude = 1;
        private const int s_IndexOfLatitude = 2;
        private const int s_IndexOfAltitude = 3;
        private const int s_IndexOfAccuracy = 4;
        private const int s_ElementsPerLine = 5;
    }
}
