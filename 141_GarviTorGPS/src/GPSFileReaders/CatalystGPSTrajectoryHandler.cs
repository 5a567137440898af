/*
 * Reads a comma-separated trajectory in which each full row holds time in thousandths of a second,
 * latitude, longitude, altitude and accuracy, optionally with one extra column right after time.
 * ReadGpsData and IsValidFormat both go through ReadOrCheckGpsData. That method picks the column
 * layout from the shortest and longest row lengths and then parses every full-length row. In check
 * mode the rows are still parsed, so bad numbers fail validation, but no list is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.GPS.DataStructures;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.GPS.GPSFileReaders
{
    /// <summary>
    /// This is specific code for a Trimble Catalyst file format
    /// </summary>
    public class CatalystGpsTrajectoryHandler : IGpsTrajectoryFileReader
    {
        private const char s_FileDelimiter = ',';
        private const int s_IndexOfTime = 0;
        private const int s_IndexOfHeading = 1;
        /// <summary>
        /// A short row of this length may appear alongside six-column rows; such rows are
        /// length-checked but never parsed.
        /// </summary>
        private const int s_ElementsPerShortLineWithGyro = 2;
        private const int s_IndexOfLongitudeWithGyro = 3;
        private const int s_IndexOfLatitudeWithGyro = 2;
        private const int s_IndexOfAltitudeWithGyro = 4;
        private const int s_IndexOfAccuracyWithGyro = 5;
        private const int s_ElementsPerFullFileLineWithGyro = 6;
        /// <summary>
        /// The time column is in thousandths, so a value of 123456 becomes 123.456 seconds after
        /// scaling and rounding to three places.
        /// </summary>
        private const double s_TimeToSecondsScalar = 0.001;

        public bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage)
        {
            return ReadOrCheckGpsData(filePath, onProgressUpdate, false, out gpsTrajectoryPoints, out errorMessage);
        }

        public bool IsValidFormat(string filePath, out string errorMessage)
        {
            return ReadOrCheckGpsData(filePath, null, true, out IList<GpsTrajectoryLLAData> _, out errorMessage);
        }

        private bool ReadOrCheckGpsData(string filePath, Action<string> onProgressUpdate, bool checkOnly, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage)
        {
            // Indices start at the six-column layout; the five-column case below shifts each down
            // by one, so latitude moves from column 2 to column 1.
            int latitudeIndex = s_IndexOfLatitudeWithGyro;
            int longitudeIndex = s_IndexOfLongitudeWithGyro;
            int altitudeIndex = s_IndexOfAltitudeWithGyro;
            int accuracyIndex = s_IndexOfAccuracyWithGyro;
            gpsTrajectoryPoints = null;
            if (!FileUtilities.ValidateFileForReading(filePath, @"GPS data file", out errorMessage))
            {
                return false;
            }

            try
            {
                onProgressUpdate?.Invoke($@"Loading GPS trajectory...");
                string[] lines = File.ReadAllLines(filePath);
                if (lines.Any(x => x == null))
                {
                    errorMessage = @"GPS trajectory file data not in correct format.";
                    return false;
                }
                // This is a deferred query, so Min, Max, the length check and the loop each split
                // the lines again. Empty fields are dropped, so ",," adds no column.
                IEnumerable<string[]> splitLines = lines.Select(x => x.Split(new[] {s_FileDelimiter}, StringSplitOptions.RemoveEmptyEntries));
                IEnumerable<int> lineLengths = splitLines.Select(x => x.Length);
                // On a file with no lines, Min throws InvalidOperationException, which the catch
                // turns into a read error.
                int minElementsPerLine = lineLengths.Min();
                int maxElementsPerLine = lineLengths.Max();
                // This is the five-column layout: either every row has five fields, or the
                // shortest rows have one. Row lengths {1,5} or {5} pass here, while {2,6} or {6}
                // fall through to the next test.
                if ((minElementsPerLine == 1 || minElementsPerLine == maxElementsPerLine) && maxElementsPerLine == 5)
                {
                    //No gyro data
                    longitudeIndex--;
                    latitudeIndex--;
                    altitudeIndex--;
                    accuracyIndex--;
                }
                else if (!(minElementsPerLine == s_ElementsPerShortLineWithGyro || minElementsPerLine == maxElementsPerLine) || maxElementsPerLine != s_ElementsPerFullFileLineWithGyro)
                {
                    // Reached when the lengths fit neither layout, for example {4} or {3,6}.
                    errorMessage = @"GPS trajectory file data not in correct format.";
                    return false;
                }
                // Rows with an in-between length are rejected, for example lengths {2,4,6}.
                if (lineLengths.Any(x => x != minElementsPerLine && x != maxElementsPerLine))
                {
                    errorMessage = @"GPS trajectory file data not in correct format.";
                    return false;
                }
                if (!checkOnly)
                {
                    gpsTrajectoryPoints = new List<GpsTrajectoryLLAData>();
                }
                foreach (string[] splitLine in splitLines)
                {
                    // Only full-length rows become points; when every row has the same length, all
                    // of them are parsed.
                    if (splitLine.Length == maxElementsPerLine)
                    {
                        // Parsing uses the invariant culture, so files written with a dot decimal
                        // parse the same on every machine.
                        double time = Math.Round(double.Parse(splitLine[s_IndexOfTime], CultureInfo.InvariantCulture) * s_TimeToSecondsScalar, 3);
                        double latitude = double.Parse(splitLine[latitudeIndex], CultureInfo.InvariantCulture);
                        double longitude = double.Parse(splitLine[longitudeIndex], CultureInfo.InvariantCulture);
                        double altitude = double.Parse(splitLine[altitudeIndex], CultureInfo.InvariantCulture);
                        double accuracy = double.Parse(splitLine[accuracyIndex], CultureInfo.InvariantCulture);
                        if (!checkOnly)
                        {
                            gpsTrajectoryPoints.Add(new GpsTrajectoryLLAData(latitude, longitude, altitude, time, accuracy));
                        }
                    }
                }
                // In check mode gpsTrajectoryPoints stays null even on success.
                return true;
            }
            catch (Exception ex)
            {
                // Parse and IO failures land here with the exception text. In read mode
                // gpsTrajectoryPoints may already hold the rows added before the failure.
                errorMessage = $@"GPS trajectory file read error ({ex.Message}).";
                return false;
            }
        }
    }
}
