/*
 * Filters a point cloud by each point's straight-line distance from the scanner trajectory,
 * keeping only points whose distance falls strictly between a minimum and a maximum range. The
 * public entry reads the cloud and the trajectory, sorts the cloud by GPS time, and passes both to
 * a private sweep. The sweep matches each point to the trajectory sample nearest in time and
 * returns the indices of the points it keeps. Those indices are then mapped back into the sorted
 * cloud and written out with the original header, with optional text progress reported along the
 * way.
 */
namespace GarviTor.Tools.Filtering.RangeFilter
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GarviTor.Revo.DataProcessing;
    using GarviTor.Spatial;
    using GarviTor.Spatial.LASZ;
    using GarviTor.Utilities.FileHandling;

    #endregion

    /// <summary>Provides range filter processing functionality.</summary>
    public static class RangeFiltering
    {
        #region Data processing

        /// <summary>Apply range filtering to a point cloud
        ///   based on a trajectory locations.</summary>
        /// <param name="zebTrajectoryFile">Trajectory file (in ZEB format).</param>
        /// <param name="pointCloudFile">Point cloud file (in LASZ format), that is required to be filtered.</param>
        /// <param name="minFilterRange">Minimum filter range.</param>
        /// <param name="maxFilterRange">Maximum filter range.</param>
        /// <param name="outputFilePath">Filtered output file path.</param>
        /// <param name="errorMessage">Filter error message (out).</param>
        /// <returns>True - if operation successful, False - otherwise.</returns>
        public static bool ApplyRangeFilter(
            String zebTrajectoryFile,
            String pointCloudFile,
            Double minFilterRange,
            Double maxFilterRange,
            String outputFilePath,
            out String errorMessage)
        {
            // Passes a null progress callback; every progress call below uses the null-conditional
            // operator, so this overload runs without any reporting.
            return ApplyRangeFilter(
                zebTrajectoryFile,
                pointCloudFile,
                minFilterRange,
                maxFilterRange,
                outputFilePath,
                null,
                out errorMessage);
        }

        /// <summary>Apply range filtering to a point cloud
        ///   based on a trajectory locations.</summary>
        /// <param name="zebTrajectoryFile">Trajectory file (in ZEB format).</param>
        /// <param name="pointCloudFile">Point cloud file (in LASZ format), that is required to be filtered.</param>
        /// <param name="minFilterRange">Minimum filter range.</param>
        /// <param name="maxFilterRange">Maximum filter range.</param>
        /// <param name="outputFilePath">Filtered output file path.</param>
        /// <param name="errorMessage">Filter error message (out).</param>
        /// <param name="onProgressUpdate">On progress update action.</param>
        /// <returns>True - if operation successful, False - otherwise.</returns>
        public static bool ApplyRangeFilter(
            String zebTrajectoryFile,
            String pointCloudFile,
            Double minFilterRange,
            Double maxFilterRange,
            String outputFilePath,
            Action<String> onProgressUpdate,
            out String errorMessage)
        {
            // The out parameter has to be assigned before the early returns, so it starts empty
            // and later read, write and folder calls may overwrite it.
            errorMessage = "";

            // Zero is accepted for either bound, and equal minimum and maximum values pass both
            // checks.
            if (minFilterRange < 0.0 || maxFilterRange < 0.0)
            {
                errorMessage = "Filter range values can not be negative.";
                return false;
            }

            if (maxFilterRange < minFilterRange)
            {
                errorMessage = "Maximum filter range must be greater than or equal to the minimum range.";
                return false;
            }

            onProgressUpdate?.Invoke("Reading point cloud file...");

            var startTime = DateTime.Now;

            if (!LASZFileReadWrite.ReadLASZFile(pointCloudFile, out var cloudPoints, out var header, out errorMessage, null))
            {
                return false;
            }

            onProgressUpdate?.Invoke("Reading trajectory file...");

            if (!RevoTrajectoryPoint.CreateFromFile(zebTrajectoryFile, out var trajectoryPoints, out errorMessage))
            {
                return false;
            }

            var fileReadTime = DateTime.Now;
            onProgressUpdate?.Invoke($"File read time: {fileReadTime - startTime:mm\\:ss}");

            // Sorting by GPS time is required because the filter sweep only moves its trajectory
            // index forward. The returned indices refer to this sorted list, so the output file
            // holds points in time order, not in input order.
            var orderedCloudPoints = cloudPoints
                .OrderBy(x => x.GpsTime)
                .ToList();

            var orderTime = DateTime.Now;
            // Measured from the start time, so this figure includes the file read time as well as
            // the sort.
            onProgressUpdate?.Invoke($"Point cloud order time: {orderTime - startTime:mm\\:ss}");

            onProgressUpdate?.Invoke("Filtering data...");

            var filteredPointsIndicies = FilterCloudPoints(
                trajectoryPoints,
                orderedCloudPoints,
                minFilterRange,
                maxFilterRange);

            var filterTime = DateTime.Now;
            onProgressUpdate?.Invoke($"Processing time: {filterTime - orderTime:mm\\:ss}");

            // An empty result is reported as a failure and no output file is written.
            if (filteredPointsIndicies.Count() < 1)
            {
                errorMessage = "No points within range.";
                return false;
            }

            var outputFolderPath = "";

            // With no output path given, the result goes beside the input; for example,
            // scans/site.laz becomes scans/site_filtered.laz.
            if (String.IsNullOrEmpty(outputFilePath))
            {
                outputFolderPath = System.IO.Path.GetDirectoryName(pointCloudFile);
                outputFilePath = System.IO.Path.Combine(
                    outputFolderPath,
                    System.IO.Path.GetFileNameWithoutExtension(pointCloudFile) + "_filtered" + System.IO.Path.GetExtension(pointCloudFile));
            }
            else
            {
                outputFolderPath = System.IO.Path.GetDirectoryName(outputFilePath);
            }

            // The folder helper's message is kept but prefixed so the caller can tell folder
            // errors apart from read or write errors.
            if (!FolderUtilities.CreateFolder(outputFolderPath, out errorMessage))
            {
                errorMessage = $"Output folder error: {errorMessage}";
                return false;
            }

            onProgressUpdate?.Invoke("Writing point cloud data...");

            // Kept indices are resolved against the sorted list, and the input header is reused
            // unchanged for the output.
            if (!LASZFileReadWrite.WriteLASZFile(
                outputFilePath,
                filteredPointsIndicies.Select(x => orderedCloudPoints[x]).ToList(),
                header,
                out errorMessage,
                null))
            {
                return false;
            }

            var endTime = DateTime.Now;

            onProgressUpdate?.Invoke($"Write time: {endTime - filterTime:mm\\:ss}");
            return true;
        }

        /// <summary>Filter cloud points.</summary>
        /// <param name="trajectoryPoints">Trajectory points.</param>
        /// <param name="orderedCloudPoints">Cloud points ordered by GPS time.</param>
        /// <param name="minFilterRange">Minimum filter range.</param>
        /// <param name="maxFilterRange">Maximum filter range.</param>
        /// <returns>List of filtered point indices.</returns>
        private static List<int> FilterCloudPoints(
            RevoTrajectoryPoint[] trajectoryPoints,
            List<PointCloudPoint> orderedCloudPoints,
            Double minFilterRange,
            Double maxFilterRange)
        {
            // The trajectory timestamps are assumed to be in ascending order, because the
            // forward-only search below depends on it.
            var trajTimes = trajectoryPoints.Select(x => x.TimeStamp).ToList();

            var numberOfCloudPoints = orderedCloudPoints.Count();
            // Holds the last valid trajectory index, not the count.
            var numberOfTrajectoryPoints = trajectoryPoints.Count() - 1;
            var usagePointsList = new List<int>(numberOfCloudPoints);

            var trajIndex = 0;

            // Points earlier than the first trajectory time are skipped. The first point later
            // than the last trajectory time ends the loop, since every point after it in the
            // sorted list is later still.
            for (var cloudIndex = 0; cloudIndex < numberOfCloudPoints; cloudIndex++)
            {
                var gpsTime = orderedCloudPoints[cloudIndex].GpsTime;

                if (gpsTime < trajTimes[0])
                {
                    continue;
                }

                if (gpsTime > trajTimes[numberOfTrajectoryPoints])
                {
                    break;
                }

                // Advances to the first trajectory sample whose time is greater than or equal to
                // the point's time. The index is kept between iterations, so the whole sweep stays
                // linear.
                while (trajIndex < numberOfTrajectoryPoints && gpsTime > trajTimes[trajIndex])
                {
                    trajIndex++;
                }

                var trajId = trajIndex;

                // On an exact time match the sample is used directly. Otherwise the previous
                // sample is valid here, because the point is later than the first trajectory time,
                // so the index has moved past zero. The nearer of the two samples in time is
                // chosen, and a tie goes to the later one. For example, with samples at 10.0 and
                // 10.1, a point at 10.03 gives dt1 = 0.03 and dt2 = 0.07, so the sample at 10.0 is
                // used.
                if (gpsTime != trajTimes[trajIndex])
                {
                    var dt1 = gpsTime - trajTimes[trajIndex - 1];
                    var dt2 = trajTimes[trajIndex] - gpsTime;

                    if (dt1 < dt2)
                    {
                        trajId--;
                    }
                }

                var dx = trajectoryPoints[trajId].X - orderedCloudPoints[cloudIndex].X;
                var dy = trajectoryPoints[trajId].Y - orderedCloudPoints[cloudIndex].Y;
                var dz = trajectoryPoints[trajId].Z - orderedCloudPoints[cloudIndex].Z;

                // Euclidean 3D distance, in whatever coordinate units the two files share.
                var distance = Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));

                // Both bounds are exclusive; with a minimum of 0.5 and a maximum of 30, a point at
                // exactly 30 is dropped.
                if (distance > minFilterRange && distance < maxFilterRange)
                {
                    usagePointsList.Add(cloudIndex);
                }
            }

            return usagePointsList;
        }

        #endregion
    }
}
