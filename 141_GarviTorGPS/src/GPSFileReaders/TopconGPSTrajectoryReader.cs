/*
 * Reads tab-delimited GPS trajectory text files that have one header line, turning each 17-column
 * row into a position with a Unix-seconds timestamp and a GDOP accuracy. ReadGpsData first calls
 * IsValidFormat, which checks the file, checks the column count of every data row and trial-parses
 * the first row. It then re-reads the file and parses every row, so a bad value in a later row
 * ends the read with an error message. The three ParseALine overloads share one parsing core,
 * which both the validation check and the object-building path call.
 */
using GarviTor.GPS.DataStructures;
using GarviTor.General.Extensions;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GarviTor.GPS.GPSFileReaders
{
    /// <summary>
    /// Reader for tab delimited Topcon GPS trajectory files with one header line.
    /// </summary>
    public class TopconGPSTrajectoryReader : IGpsTrajectoryFileReader
    {
        /// <summary>
        /// Columns 5 to 8 are not kept, but they must parse as invariant-culture doubles for a row
        /// to be accepted.
        /// </summary>
        private static readonly ReadOnlyCollection<int> s_IndicesOfUnusedDoubles = new ReadOnlyCollection<int>(new[] { 5, 6, 7, 8 });
        /// <summary>
        /// Columns 11 to 16 are not kept either, but they must parse as ints using the current
        /// culture.
        /// </summary>
        private static readonly ReadOnlyCollection<int> s_IndicesOfUnusedInts = new ReadOnlyCollection<int>(new[] { 11, 12, 13, 14, 15, 16 });


        private const int s_NumberOfHeaderLines = 1;
        private const char s_FileDelimiter = '\t';

        private const int s_IndexOfDate = 0;
        private const int s_IndexOfTime = 1;
        private const int s_IndexOfLatitude = 2;
        private const int s_IndexOfLongitude = 3;
        private const int s_IndexOfAltitude = 4;
        private const int s_IndexOfAccuracyAsGDOP = 9;

        /// <summary>
        /// Rows are split with empty entries removed, so a blank field or a blank line leaves fewer
        /// than 17 parts and is rejected.
        /// </summary>
        private const int s_ElementsPerLine = 17;

        public bool IsValidFormat(string filePath, out string errorMessage)
        {
            errorMessage = "";

            if (!FileUtilities.ValidateFileForReading(filePath, "GPS data file", out errorMessage))
                return false;

            var fileContents = File.ReadAllLines(filePath).Where(x => x != null);
            // At least one row must follow the header, so a file holding only the header line
            // fails here.
            if (CollectionUtilities.IsNullOrEmpty(fileContents) ||
                fileContents.Count() <= s_NumberOfHeaderLines)
            {
                errorMessage = "GPS trajectory file data contains no data.";
                return false;
            }

            var lines = fileContents.Skip(s_NumberOfHeaderLines).Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries));
            if (lines.Any(x => x.Length != s_ElementsPerLine))
            {
                errorMessage = "GPS trajectory file data not in correct format (wrong number of columns).";
                return false;
            }

            //try first file line:
            ParseALine(lines.ElementAt(0), out var parseSuccess);
            // Only the first data row is trial-parsed, so bad values in later rows pass this check
            // and surface in ReadGpsData as a caught FormatException.
            if (!parseSuccess)
            {
                errorMessage = "GPS trajectory file data not in correct format (data format).";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validation-only wrapper that discards the parsed values.
        /// </summary>
        private void ParseALine(string[] line, out bool success)
        {
            success = ParseALine(line, out _, out _, out _, out _, out _, out _);
        }

        private GpsTrajectoryLLAData ParseALine(string[] line)
        {
            if (!ParseALine(line, out var date, out var time, out var lat, out var lon, out var height, out var accuracyAsGDOP))
            {
                throw new FormatException("GPS trajectory file data not in correct format(data format).");
            }
            // Only the hour, minute and second of the time column are added to the date, so a time
            // of 13:45:30.7 adds exactly 13:45:30 and the fraction is dropped.
            var completeTime = date.Add(new TimeSpan(time.Hour, time.Minute, time.Second));
            return new GpsTrajectoryLLAData(lat, lon, height, completeTime.ToUnixSeconds(), accuracyAsGDOP);
        }

        /// <summary>
        /// Any exception, including a missing column or a bad number, becomes a false result.
        /// Numbers are parsed with the invariant culture (dot decimals) on every machine.
        /// </summary>
        private bool ParseALine(string[] line, out DateTime date, out DateTime time, out double latitude, out double longitude, out double altitude, out double accuracy)
        {
            // Every out must be assigned before the catch can return false, so all of them start
            // at defaults.
            date = DateTime.MinValue;
            time = DateTime.MinValue;
            latitude = 0;
            longitude = 0;
            altitude = 0;
            accuracy = 0;
            try
            {
                // Date and time go through DateTime.Parse with the current culture, so their
                // accepted layouts depend on machine settings, unlike the numeric columns.
                date = DateTime.Parse(line[s_IndexOfDate]);
                time = DateTime.Parse(line[s_IndexOfTime]);

                latitude = double.Parse(line[s_IndexOfLatitude], CultureInfo.InvariantCulture);
                longitude = double.Parse(line[s_IndexOfLongitude], CultureInfo.InvariantCulture);
                altitude = double.Parse(line[s_IndexOfAltitude], CultureInfo.InvariantCulture);

                accuracy = double.Parse(line[s_IndexOfAccuracyAsGDOP], CultureInfo.InvariantCulture);

                // These parses exist only to validate the unused columns; any failure throws into
                // the catch below.
                s_IndicesOfUnusedDoubles.ForEach(x => double.Parse(line[x], CultureInfo.InvariantCulture));
                s_IndicesOfUnusedInts.ForEach(x => int.Parse(line[x]));

                return true;
            }
            catch
            {
                //parse fail
                return false;
            }
        }

        public bool ReadGpsData(string filePath, Action<string> onProgressUpdate, out IList<GpsTrajectoryLLAData> gpsTrajectoryPoints, out string errorMessage)
        {
            // Stays null on every failure path, including a failure partway through the rows,
            // because it is assigned only after all rows parse.
            gpsTrajectoryPoints = null;
            if (!IsValidFormat(filePath, out errorMessage))
                return false;
            try
            {
                // The callback is optional and is invoked once, before the file is read.
                onProgressUpdate?.Invoke("Loading GPS trajectory...");
                var lines = File.ReadAllLines(filePath).Where(x => x != null).Skip(s_NumberOfHeaderLines).Select(x => x.Split(new[] { s_FileDelimiter }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                gpsTrajectoryPoints = lines.Select(x => ParseALine(x)).ToList();
                return true;
            }
            catch (Exception e)
            {
                // Also reports I/O errors from re-reading the file, not only the FormatException
                // thrown by a bad row.
                errorMessage = $"GPS trajectory file read error ({e.Message}).";
                return false;
            }
        }
    }
}
