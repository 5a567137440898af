/*
 * Static helpers shared by the flash processors, in two groups that share no state. One group
 * works on point index arrays: GeneratePointIndices makes the list 0 to n-1 and FilterByRange
 * narrows it to points within a distance range of the scanner, which is the order
 * FlashSingleStaticScanInput calls them in. The other group searches an image pose file by
 * inclusive time window and image type, always in time order, and builds image file paths from
 * colouriser settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.PointClouds;
using GarviTor.Maths.Statistics;
using GarviTor.Revo.DataProcessing;

namespace GarviTor.Tools.Flash.Common
{
    public static class FlashProcessorUtilities
    {
        /// <summary>
        /// Swaps in place so that kept indices move to the front in their original order. For
        /// example, [0,1,2,3] keeping points 1 and 3 becomes [1,3,2,0], giving filteredIndices
        /// [1,3] and removedIndices [2,0], so removed indices can come out reordered.
        /// scannerPosition needs at least three components.
        /// </summary>
        public static void FilterByRange(OneDRange pointDistanceExtents,
            MathNet.Numerics.LinearAlgebra.Vector<double> scannerPosition, global::GarviTor.Spatial.PointCloudData pointCloudData, Logger logger, ref int[] filteredIndices, out int[] removedIndices)
        {
            var count = 0;
            for (var i = 0; i < filteredIndices.Length; i++)
            {
                var pointIndex = filteredIndices[i];
                var dist = PointUtilities.Norm(pointCloudData.XValues[pointIndex] - scannerPosition[0], pointCloudData.YValues[pointIndex] - scannerPosition[1], pointCloudData.ZValues[pointIndex] - scannerPosition[2]);
                if (!pointDistanceExtents.IsWithinExtents(dist)) continue;
                filteredIndices[i] = filteredIndices[count];
                filteredIndices[count++] = pointIndex;
            }

            // When nothing is in range, filteredIndices becomes empty and removedIndices is null
            // rather than the full list.
            if (count < 1)
            {
                logger.Warning($"No points available within specified range ({pointDistanceExtents.Minimum}m - {pointDistanceExtents.Maximum}m) to write. Moving to next scan.");
                removedIndices = null;
                filteredIndices = Array.Empty<int>();
                return;
            }
            var length = filteredIndices.Length - count;
            removedIndices = new int[length];
            if(length > 0) Array.Copy(filteredIndices, count, removedIndices, 0, length);
            Array.Resize(ref filteredIndices, count);
        }
        
        /// <summary>
        /// Pairs each pose with its position in ImagePoseData before sorting, so the result is the
        /// original indices ordered by time. The query is deferred and runs again each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<int> FindImageIndicesInStaticScanPeriod(ImagePoseFileContents imagePoseFileContents, StaticPeriod staticPeriod)
        {
            return imagePoseFileContents.ImagePoseData.Select((x, i) => (x.Time, i))
                .OrderBy(x => x.Time)
                .Where(x => x.Time >= staticPeriod.StartTime && x.Time <= staticPeriod.EndTime)
                .Select(x => x.i);
        }

        /// <summary>
        /// High-resolution poses are excluded, a single match is returned as it is, and no match
        /// gives false with a null pose.
        /// </summary>
        public static bool GetCentralLowResImagePose(ImagePoseFileContents imagePoseFileContents, double startTime,
            double endTime, out ImagePose imagePose)
        {
            var matchedImagePoses = imagePoseFileContents.ImagePoseData.OrderBy(x => x.Time)
                .Where(x => x.ImageType != ImageType.HighResolutionImage && x.Time >= startTime && x.Time <= endTime).ToList();
            if (matchedImagePoses.Count == 0)
            {
                imagePose = null;
                return false;
            }
            if(matchedImagePoses.Count == 1)
            {
                imagePose = matchedImagePoses.First();
                return true;
            }

            // Keeps the last pose before the midpoint and stops at the first one after it, while a
            // pose exactly at the midpoint is returned at once.
            var midTime = (startTime + endTime) / 2;
            ImagePose imagePoseBeforeMid = null;
            ImagePose imagePoseAfterMid = null;
            foreach (var pose in matchedImagePoses)
            {
                if (pose.Time < midTime)
                {
                    imagePoseBeforeMid = pose;
                    continue;
                }
                if (pose.Time > midTime)
                {
                    imagePoseAfterMid = pose;
                    break;
                }
                imagePose = pose;
                return true;

            }

            if (imagePoseBeforeMid == null)
            {
                imagePose = imagePoseAfterMid;
            }
            else if (imagePoseAfterMid == null)
            {
                imagePose = imagePoseBeforeMid;
            }
            else
            {
                // Ties go to the later pose. With a window of 0 to 10 the midpoint is 5, so poses
                // at 3 and 7 tie and 7 is chosen, while poses at 4 and 9 give 1 against 4 and 4 is
                // chosen.
                if (midTime - imagePoseBeforeMid.Time < imagePoseAfterMid.Time - midTime)
                {
                    imagePose = imagePoseBeforeMid;
                }
                else
                {
                    imagePose = imagePoseAfterMid;
                }
            }

            return true;
        }

        /// <summary>
        /// Each index must be a valid position in imagePoses. An empty index array or no pose of
        /// the type gives false with a null list, never an empty one.
        /// </summary>
        public static bool GetImagePosesOfType(List<ImagePose> imagePoses, int[] imagePoseIndicesToSearch, ImageType imageType,
            out List<ImagePose> imagePoseToKeep)
        {
            if (imagePoseIndicesToSearch.Length == 0)
            {
                imagePoseToKeep = null;
                return false;
            }
            imagePoseToKeep = imagePoseIndicesToSearch.Select(x => imagePoses[x]).Where(x => x.ImageType == imageType).OrderBy(x => x.Time).ToList();
            if (imagePoseToKeep.Count == 0)
            {                
                imagePoseToKeep = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the earliest pose of the type in the inclusive window, or false with a null
        /// pose.
        /// </summary>
        public static bool GetFirstImagePose(ImagePoseFileContents imagePoseFileContents, ImageType imageType, double startTime,
            double endTime, out ImagePose imagePose)
        {
            var imagePoses = imagePoseFileContents.ImagePoseData.OrderBy(x => x.Time).ToList();
            imagePose = imagePoses.Where(x => x.ImageType == imageType && x.Time >= startTime && x.Time <= endTime)
                .FirstOrDefault();
            return (imagePose != null);
        }

        /// <summary>
        /// Same search as the overload above, without the image type filter.
        /// </summary>
        public static bool GetFirstImagePose(ImagePoseFileContents imagePoseFileContents, double startTime,
            double endTime, out ImagePose imagePose)
        {
            var imagePoses = imagePoseFileContents.ImagePoseData.OrderBy(x => x.Time).ToList();
            imagePose = imagePoses.Where(x => x.Time >= startTime && x.Time <= endTime).FirstOrDefault();
            return (imagePose != null);
        }

        
        /// <summary>
        /// Resolved relative to the vision file's folder, but if ImageBasePath is rooted,
        /// Path.Combine returns it unchanged.
        /// </summary>
        public static string GetImageDirectory(ImagePoseFileContents imagePoseFileContents, ColouriserProcessorSettings colouriserProcessorSettings)
        {
            return Path.Combine(Path.GetDirectoryName(colouriserProcessorSettings.VisionFileInPath), imagePoseFileContents.MetaData.FileInfo.ImageBasePath);
        }

        public static string GetImageFilePath(ImagePoseFileContents imagePoseFileContents,
            ColouriserProcessorSettings colouriserProcessorSettings, ImagePose imagePose)
        {
            return Path.Combine(GetImageDirectory(imagePoseFileContents, colouriserProcessorSettings), imagePose.FileName);
        }

        /// <summary>
        /// Sized from XValues alone, while FilterByRange also reads Y and Z at these indices.
        /// </summary>
        public static int[] GeneratePointIndices(PointCloudData pointCloudData)
        {
            return Enumerable.Range(0, pointCloudData.XValues.Length).ToArray();
        }
    }
}
