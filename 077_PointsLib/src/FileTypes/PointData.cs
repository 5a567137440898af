using System;
using System.Collections.Generic;
using System.IO;
using laszip.net;
using PointsLib.FileTypes;

namespace PointsLib
{
    /// <summary>
    /// Loads the points of a LAS point file with their 16-bit intensity, keeping every
    /// skipFactor-th point.
    /// </summary>
    public static class PointData
    {
        /// <summary>
        /// Number of points in the file counted last, from its LAS header (0 before any count)
        /// </summary>
        public static long TotalNumberOfPointsInFile { get; private set; }

        /// <summary>
        /// Reads the number of points from the file's LAS header, without reading the points, into
        /// <see cref="TotalNumberOfPointsInFile"/> (0 when the file is not LAS) and returns it.
        /// </summary>
        public static long ReadNumberOfPointsInFile(string filePath)
        {
            CountFromLasHeader(filePath);
            return TotalNumberOfPointsInFile;
        }

        /// <summary>
        /// Counts the file from its LAS header, then reads it and returns every skipFactor-th point
        /// (all for a factor below 2). pointReceived is told the number of points kept so far (its
        /// type caps it at 65535). On failure the list is empty and errorMessage says why.
        /// </summary>
        public static IReadOnlyList<I3D16BitIntensityPoint> LoadFromFile(string filePath, long skipFactor,
            out string errorMessage, Action<ushort> pointReceived = null)
        {
            IReadOnlyList<I3D16BitIntensityPoint> points;
            try
            {
                errorMessage = CountFromLasHeader(filePath);
                if (errorMessage != string.Empty)
                {
                    errorMessage = $"Could not read point file '{filePath}': {errorMessage}";
                    return new List<I3D16BitIntensityPoint>();
                }
                using (var pointFile = PointFile.GetPointFile(new FileInfo(filePath)))
                {
                    pointFile.OpenForReading();
                    points = pointFile.ReadWithIntensity16(null);
                    pointFile.Close();
                }
            }
            catch (Exception e)
            {
                errorMessage = $"Could not read point file '{filePath}': {e.Message}";
                return new List<I3D16BitIntensityPoint>();
            }

            var step = Math.Max(skipFactor, 1);
            var kept = new List<I3D16BitIntensityPoint>((int)(points.Count / step) + 1);
            for (long i = 0; i < points.Count; i += step)
            {
                kept.Add(points[(int)i]);
                pointReceived?.Invoke((ushort)Math.Min(kept.Count, ushort.MaxValue));
            }
            return kept;
        }

        /// <summary>
        /// Sets <see cref="TotalNumberOfPointsInFile"/> from the file's LAS header; returns why the
        /// header could not be read, or an empty string.
        /// </summary>
        private static string CountFromLasHeader(string filePath)
        {
            TotalNumberOfPointsInFile = 0;
            var lasReader = new laszip_dll();
            var isCompressed = false;
            if (lasReader.laszip_open_reader(filePath, ref isCompressed) != 0)
            {
                return lasReader.laszip_get_error();
            }
            // Versions above 1.3 keep the count in the 64-bit extended field, as LASPointFile reads it.
            var header = lasReader.header;
            TotalNumberOfPointsInFile = header.version_major > 1 || header.version_minor > 3
                ? (long)header.extended_number_of_point_records
                : header.number_of_point_records;
            lasReader.laszip_close_reader();
            return string.Empty;
        }
    }
}
