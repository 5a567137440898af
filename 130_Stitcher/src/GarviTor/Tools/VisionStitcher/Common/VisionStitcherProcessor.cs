/*
 * Runs a vision stitching job. It gets time-keyed raw image pairs from a batch stitcher and can
 * thin them with a distance filter over trajectory points. It then stitches the remaining pairs
 * and can write a pose file that links each stitched image to its trajectory point. The
 * constructor fills in a default image-timing output path before it builds the batch stitcher, so
 * the stitcher sees the final value. Both public entry points share the stitcher and report the
 * first failure as false with an error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.General.Logging;
using GarviTor.ImageProcessing.Camera;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.PoseFileProcessing;
using GarviTor.Vision;
using GarviTor.Vision.Calibration;
using Stitcher.Common;

namespace GarviTor.Tools.VisionStitcher.Common
{
    public class VisionStitcherProcessor
    {
        /// <summary>
        /// File name joined to a folder when no image-timing output path is configured.
        /// </summary>
        private const string s_DefaultImageTimesFile = "imageTimings.json";

        private readonly Logger m_Logger;
        private readonly ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        private readonly ImageDistanceFilteringSettings m_ImageFilteringSettings;
        private readonly VisionBatchStitcher m_VisionBatchStitcher;

        public VisionStitcherProcessor(Logger logger, ImageStitchingSettings imageStitchingSettings, ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, ImageDistanceFilteringSettings imageFilteringSettings)
        {
            m_Logger = logger;
            m_ImagePoseFileCreatorSettings = imagePoseFileCreatorSettings;
            m_ImageFilteringSettings = imageFilteringSettings;
            // The caller's settings object is changed in place. The pose output folder is
            // preferred, and the trajectory input folder is the fallback. For example, a pose
            // output of "out/run.json" gives "out/imageTimings.json". If both are empty, the path
            // stays empty.
            if (String.IsNullOrEmpty(imageStitchingSettings.ImageTimeFileOut))
            {
                if (!String.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.GSVisionFileOut))
                {
                    imageStitchingSettings.ImageTimeFileOut = Path.Combine(Path.GetDirectoryName(imagePoseFileCreatorSettings.GSVisionFileOut), s_DefaultImageTimesFile);
                }
                else if (!String.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.TrajectoryFileIn))
                {
                    imageStitchingSettings.ImageTimeFileOut = Path.Combine(Path.GetDirectoryName(imagePoseFileCreatorSettings.TrajectoryFileIn), s_DefaultImageTimesFile);
                }
            }
            // Built after the default path is set, so the stitcher receives the completed
            // settings.
            m_VisionBatchStitcher = new VisionBatchStitcher(imageStitchingSettings, logger);
        }

        public bool StitchImagesAndCreateImagePoseFile(out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Set before the early returns, so a failure while gathering images reports zero
            // undeletable files.
            imageFilesThatCouldntBeDeleted = 0;
            scriptsThatCouldntBeDeleted = 0;
            if (!m_VisionBatchStitcher.GetImagePathsAndTimes(out var imagePairs, out errorMessage))
            {
                return false;
            }

            // The filter receives only the timestamps (the dictionary keys), not the image paths.
            var imageFilter = new ImageDistanceFiltering(imagePairs.Select(x => x.Key).ToArray(), m_ImageFilteringSettings, m_Logger.Info, m_Logger.Warning);
            if (!imageFilter.ChooseImagesToProcess(out var indexedTrajectoryPointsAtImages, out errorMessage))
            {
                return false;
            }

            // The lambda below looks up the unfiltered dictionary through this copy while
            // imagePairs is reassigned in the same statement.
            var tempImagePairs = imagePairs;
            // Keeps only the timestamps the filter chose. Each chosen timestamp must be a key of
            // the original dictionary, or the indexer throws.
            imagePairs = indexedTrajectoryPointsAtImages.Select(x => (x.Value.TimeStamp, tempImagePairs[x.Value.TimeStamp])).ToDictionary(x => x.Item1, x => x.Item2);

            // BatchStitch takes the dictionary by ref and may replace it. From here on, only the
            // pairs it hands back are used.
            if (!m_VisionBatchStitcher.BatchStitch(ref imagePairs, out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage))
            {
                return false;
            }
            // Trims the trajectory points so the pose file refers only to images that came through
            // stitching.
            RestrictIndexedTrajectoryPointsAtImagesToCurrentImagePairs(ref indexedTrajectoryPointsAtImages, imagePairs);
            return CreateImagePoseFile(imagePairs, indexedTrajectoryPointsAtImages, out errorMessage);
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because removing entries from a
        /// Dictionary while enumerating it throws InvalidOperationException.
        /// </summary>
        private static void RestrictIndexedTrajectoryPointsAtImagesToCurrentImagePairs(ref Dictionary<int, Revo.DataProcessing.RevoTrajectoryRPHPoint> indexedTrajectoryPointsAtImages, Dictionary<double, VisionBatchStitcher.ImagePair> imagePairs)
        {
            //if there is no image pair for an image then remove it from indexedTrajectoryPointsAtImages
            var imageIndicesToRemove = new Dictionary<int, Revo.DataProcessing.RevoTrajectoryRPHPoint>();
            foreach (var imageIndexedPoint in indexedTrajectoryPointsAtImages)
            {
                if (!imagePairs.ContainsKey(imageIndexedPoint.Value.TimeStamp))
                {
                    imageIndicesToRemove.Add(imageIndexedPoint.Key, imageIndexedPoint.Value);
                }
            }
            foreach (var imageIndex in imageIndicesToRemove)
            {
                indexedTrajectoryPointsAtImages.Remove(imageIndex.Key);
            }
        }

        private bool CreateImagePoseFile(Dictionary<double, VisionBatchStitcher.ImagePair> imagePairs, Dictionary<int, Revo.DataProcessing.RevoTrajectoryRPHPoint> indexedTrajectoryPointsAtImages, out string errorMessage)
        {
            // The scanner type is set on the settings before the creator is constructed from them.
            m_ImagePoseFileCreatorSettings.SetMetadataScannerTypeFromMain();
            // Each stitched pair becomes one image entry, made from its timestamp and its stitched
            // file path.
            var poseFileCreator = new PoseFileCreator(m_ImagePoseFileCreatorSettings, imagePairs.Select(x => new ImagePathAndTime(x.Key, x.Value.StitchedFilePath)).ToList(), indexedTrajectoryPointsAtImages, m_Logger.Info);
            return poseFileCreator.CreatePoses(out errorMessage);
        }

        /// <summary>
        /// The same flow without distance filtering or pose output: every pair from
        /// GetImagePathsAndTimes goes to BatchStitch.
        /// </summary>
        public bool StitchImagesWithoutCreatingImagePoseFile(out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            imageFilesThatCouldntBeDeleted = 0;
            scriptsThatCouldntBeDeleted = 0;
            if (!m_VisionBatchStitcher.GetImagePathsAndTimes(out var imagePairs, out errorMessage))
            {
                return false;
            }

            if (!m_VisionBatchStitcher.BatchStitch(ref imagePairs, out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage))
            {
                return false;
            }

            return true;
        }
    }
}
