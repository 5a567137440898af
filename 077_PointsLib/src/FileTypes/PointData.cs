using System;
using System.Collections.Generic;
using System.IO;
using PointsLib.FileTypes;

namespace PointsLib
{
    /// <summary>
    /// Loads the points of a point file (any type <see cref="PointFile"/> reads) with their 16-bit
    /// intensity, keeping every skipFactor-th point.
    /// </summary>
    public static class PointData
    {
        /// <summary>
        /// Number of points in the file loaded last (0 before any load)
        /// </summary>
        public static long TotalNumberOfPointsInFile { get; private set; }

        /// <summary>
        /// Reads the file and returns every skipFactor-th point (all for a factor below 2). pointReceived
        /// is told the number of points kept so far (its type caps it at 65535). On failure the list is
        /// empty and errorMessage says why.
        /// </summary>
        public static IReadOnlyList<I3D16BitIntensityPoint> LoadFromFile(string filePath, long skipFactor,
            out string errorMessage, Action<ushort> pointReceived = null)
        {
            errorMessage = string.Empty;
            IReadOnlyList<I3D16BitIntensityPoint> points;
            try
            {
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

            TotalNumberOfPointsInFile = points.Count;
            var step = Math.Max(skipFactor, 1);
            var kept = new List<I3D16BitIntensityPoint>((int)(points.Count / step) + 1);
            for (long i = 0; i < points.Count; i += step)
            {
                kept.Add(points[(int)i]);
                pointReceived?.Invoke((ushort)Math.Min(kept.Count, ushort.MaxValue));
            }
            return kept;
        }
    }
}
