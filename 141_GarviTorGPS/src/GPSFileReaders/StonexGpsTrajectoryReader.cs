/*
 * Reads a comma-separated trajectory with one header row, finds the Latitude, Longitude, Ell.
 * height and HRMS columns by name, and turns each later row into a point. IsValidFormat checks the
 * row shape, finds the columns and test-parses the first data row. ReadGpsData runs that check,
 * reads the file again and parses every data row. Column positions are kept in instance fields set
 * by FindColumnIndices, so parsing relies on that call having run on the same header first. Points
 * carry their row number where a time would go.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.GPS.DataStructures;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.DataProcessing;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.GPS.GPSFileReaders
{
    /// <summary>
    ///     Responsible for reading the Stonex GPS trajectory file into the
    ///     GpsTrajectoryLLAData format.
    /// </summary>
    public class StonexGPSTrajectoryReader : IGpsTrajectoryFileReader
    {
        #region Public Methods

        /// <summary>
        /// Checks if a GPS data file is valid.
        /// </summary>
        /// <param name="filePath">The file path to check</param>
        /// <param name="errorMessage">An error message if not valid</param>
        /// <returns>True if the file is a valid Stonex GPS data file, else false</returns>
        public bool IsValidFormat(string filePath, out string errorMessage)
        {
            errorMessage = @"";
            if (!FileUtilities.ValidateFileForReading(filePath, @"GPS data file", out errorMessage))
            {
                return false;
            }
            IEnumerable<string> lines = File.ReadAllLines(filePath).Where(x => x != null);
            // At least two lines are needed, a header and one data row, because the test parse
            // below reads the second line.
            if (lines.IsNullOrEmpty() || lines.Count() <= 1)
            {
                errorMessage = @"GPS trajectory file data contains no data.";
                return false;
            }
            IEnumerable<string[]> splitLines = lines.Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries));
            // The header counts here too: it must split into the same number of non-empty fields
            // as every data row.
            if (splitLines.Select(x => x.Length).Distinct().Count() != 1)
            {
                errorMessage = @"GPS trajectory file should contain rows of equal length.";
                return false;
            }
            // Four is the number of named columns that must be present.
            if (splitLines.First().Length < s_MinimumElementsPerLine)
            {
                errorMessage = @"Insufficient columns of data in the GPS trajectory file.";
                return false;
            }
            // This also sets the column index fields that ParseALine reads.
            if (!FindColumnIndices(splitLines.First(), out errorMessage))
            {
                return false;
            }
            //Test one line
            ParseALine(splitLines.ElementAt(1), out bool success);
            // Only the first data row is test-parsed, so a bad later row is caught only by
            // ReadGpsData.
            if (!success)
            {
                errorMessage = @"GPS trajectory file data not in correct format.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the GPS trajectory into a list of GpsTrajectoryLLAData.
        /// </summary>
        /// <param name="filePath">The original GPS file, with absolute path(including filename)
        /// </param>
        /// <param name="onProgressUpdate">The progress</param>
        /// <param name="gpsTrajectoryPoints">If successful, this is populated with the data points.
        /// </param>
        /// <param name="errorMessage">If unsuccessful, then this is the error message to pass if
        /// necessary.</param>
        /// <returns>True if successful, else false.</returns>
        public bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage)
        {
            gpsTrajectoryPoints = null;
            if (!IsValidFormat(filePath, out errorMessage))
            {
                return false;
            }
            try
            {
                onProgressUpdate?.Invoke($@"Loading GPS trajectory...");
                List<string[]> linesAsColumns = File.ReadAllLines(filePath).Where(x => x != null).Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                // The header read here sets the indices again, matching the lines parsed below.
                if (!FindColumnIndices(linesAsColumns.First(), out errorMessage))
                {
                    return false;
                }
                // Row numbers restart at zero on every read. The first data row gets 0 and the
                // next gets 1, because the increment is postfix.
                m_CurrentSample = 0;
                // A bad row makes ParseALine throw FormatException. gpsTrajectoryPoints is
                // assigned only after ToList finishes, so it stays null on failure.
                gpsTrajectoryPoints = linesAsColumns.Skip(s_NumberOfHeaderLines).Select(x => ParseALine(x, m_CurrentSample++)).ToList();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $@"GPS trajectory file read error ({ex.Message}).";
                return false;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Array.IndexOf matches whole fields exactly and case-sensitively, so a header such as "
        /// Latitude" with a leading space is not found.
        /// </summary>
        private bool FindColumnIndices(string[] headerLine, out string errorMessage)
        {
            m_LatitudeIndex = Array.IndexOf(headerLine, s_LatitudeHeader);
            m_LongitudeIndex = Array.IndexOf(headerLine, s_LongitudeHeader);
            m_AltitudeIndex = Array.IndexOf(headerLine, s_AltitudeHeader);
            m_AccuracyIndex = Array.IndexOf(headerLine, s_AccuracyHeader);
            // On failure the indices that were found stay in the fields, with -1 for each missing
            // header.
            if (m_LatitudeIndex < 0 || m_LongitudeIndex < 0 || m_AltitudeIndex < 0 || m_AccuracyIndex < 0)
            {
                errorMessage = @"GPS trajectory file does not contain all of the required headers " +
                               @"(Latitude, Longitude, Ell. height, HRMS).";
                return false;
            }
            errorMessage = @"";
            return true;
        }

        private void ParseALine(string[] line, out bool success)
        {
            success = ParseALine(line, out _, out _, out _, out _);
        }

        /// <summary>
        /// ReadGpsData uses this throwing form. sampleIndex goes in the argument where the Catalyst
        /// reader passes time in seconds.
        /// </summary>
        private GpsTrajectoryLLAData ParseALine(string[] line, int sampleIndex)
        {
            if (!ParseALine(line, out double latitude, out double longitude,
                out double altitude, out double accuracy)
            )
            {
                throw new FormatException(@"GPS trajectory file data not in correct format.");
            }
            return new GpsTrajectoryLLAData(latitude, longitude, altitude, sampleIndex, accuracy);
        }

        /// <summary>
        /// Latitude and longitude are degree-minute-second text converted by
        /// Angles.DegMinSecToDecimalDegrees; altitude and HRMS are plain invariant-culture numbers.
        /// A row too short for an index, or text that does not parse, returns false instead of
        /// throwing.
        /// </summary>
        private bool ParseALine(string[] line, out double latitude, out double longitude,
            out double altitude, out double accuracy)
        {
            latitude = 0.0;
            longitude = 0.0;
            altitude = 0.0;
            accuracy = 0.0;
            try
            {
                if (!Angles.DegMinSecToDecimalDegrees(line[m_LatitudeIndex], out latitude))
                {
                    return false;
                }
                if (!Angles.DegMinSecToDecimalDegrees(line[m_LongitudeIndex], out longitude))
                {
                    return false;
                }
                altitude = double.Parse(line[m_AltitudeIndex], CultureInfo.InvariantCulture);
                accuracy = double.Parse(line[m_AccuracyIndex], CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion Private Methods

        #region Private Fields

        private const char s_FileDelimiter = ',';
        private const string s_LatitudeHeader = "Latitude";
        private const string s_LongitudeHeader = "Longitude";
        private const string s_AltitudeHeader = "Ell. height";
        private const string s_AccuracyHeader = "HRMS";
        /// <summary>
        /// Only the first line is treated as a header and skipped.
        /// </summary>
        private const int s_NumberOfHeaderLines = 1;
        private const int s_MinimumElementsPerLine = 4;
        /// <summary>
        /// Each index holds -1 until FindColumnIndices runs, and every call overwrites all four.
        /// </summary>
        private int m_LatitudeIndex = -1;
        private int m_LongitudeIndex = -1;
        private int m_AltitudeIndex = -1;
        private int m_AccuracyIndex = -1;
        /// <summary>
        /// Row counter advanced while ReadGpsData builds points.
        /// </summary>
        private int m_CurrentSample;

        #endregion Private Fields
    }
}
