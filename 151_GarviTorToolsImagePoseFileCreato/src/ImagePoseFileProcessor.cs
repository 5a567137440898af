/*
 * Builds image pose files by pairing each captured image with a time and then with the trajectory
 * point at that time. CreateFiles drives the whole path: it validates the inputs, gathers image
 * times either from an image timing file or from image file names shifted by a start time and
 * frame duration read from a horizon video or diagnostics file, thins the list by the sampling
 * factor, matches times to trajectory points and hands the result to PoseFileCreator. Each step
 * reports failure through a false return and an error message, and the chain stops at the first
 * failure. The ordered image list lives in a field that each step rewrites in turn, so the steps
 * must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GarviTor.Connect.Viewer;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.PoseFileProcessing;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial.DataStructures;
using GarviTor.Types;
using GarviTor.Utilities.FileHandling;
using GarviTor.Vision;
using GarviTor.Zeb.FileHandling;
using System.Linq;

namespace GarviTor.Tools.ImagePoseFileCreator.Common
{
    public class ImagePoseFileProcessor
    {
        private readonly ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        private readonly string m_ImageTimingFileIn;
        private readonly string m_HorizonVideoFileIn;
        private readonly string m_DiagnosticsFileIn;
        private readonly string m_ImageFolderIn;
        private readonly int m_ImageOutputSampling;
        private readonly Action<string> m_ProgressUpdate;
        private RevoTrajectoryRPHPoint[] m_ZebTrajectoryPoints;
        /// <summary>
        /// Image paths with their times, sorted by time; GetImageTimes fills it, then CreateFiles
        /// replaces it with the sampled list and again with the subset that matched trajectory
        /// points.
        /// </summary>
        private List<ImagePathAndTime> m_OrderedImageFileNamesAndTimes;
        private string[] m_ImageFilePathsOnTrajectory;
        private PoseData m_CameraCalibrationInfo;
        private PoseData[] m_CameraPosesAtImages;
        private double[] m_ImageTimes;
        private string m_CameraDevice = "";
        private string m_CameraDeviceVersion = "";

        /// <summary>
        /// Takes ready-made settings but sets no image folder, video or diagnostics file, so
        /// ValidateInputs demands a timing file and fails with "No timing file provided." without
        /// one.
        /// </summary>
        public ImagePoseFileProcessor(ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, string imageTimingFileIn, int imageOutputSampling, Action<string> onProgressUpdate)
        {
            m_ImagePoseFileCreatorSettings = imagePoseFileCreatorSettings;
            m_ImageTimingFileIn = imageTimingFileIn;
            m_ImageOutputSampling = imageOutputSampling;
            m_ProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// Builds the settings from single parameters; the scanner type goes in through the object
        /// initialiser so it is already set when SetMetadataScannerTypeFromMain is called.
        /// </summary>
        public ImagePoseFileProcessor(string datasetName, ScannerType scannerType, string imageTimingFileIn, string horizonVideoFileIn, string diagnosticsFileIn, string imageFolderIn, 
            string zebTrajectoryFileIn, int trajectoryIndexOffset, PoseData cameraCalibrationInfo, string cameraCalibrationFileIn, string connectFileOut, string orbitFileOut, string terraFileOut,
            int imageOutputSampling, ConnectImagePoseFile.FileVersion gsVisionFileVersion, Action<string> onProgressUpdate)
        {
            m_ImagePoseFileCreatorSettings = new ImagePoseFileCreatorSettings
            {
                ScannerType = scannerType
            };
            m_ImagePoseFileCreatorSettings.SetMetadataScannerTypeFromMain();
            m_ImagePoseFileCreatorSettings.DatasetName = datasetName;
            m_ImagePoseFileCreatorSettings.TrajectoryFileIn = zebTrajectoryFileIn;
            m_ImagePoseFileCreatorSettings.TrajectoryIndexOffset = trajectoryIndexOffset;
            m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn = cameraCalibrationFileIn;
            m_ImagePoseFileCreatorSettings.GSVisionFileOut = connectFileOut;
            m_ImagePoseFileCreatorSettings.OrbitFileOut = orbitFileOut;
            m_ImagePoseFileCreatorSettings.TerraFileOut = terraFileOut;

            m_ImageTimingFileIn = imageTimingFileIn;
            m_HorizonVideoFileIn = horizonVideoFileIn;
            m_DiagnosticsFileIn = diagnosticsFileIn;
            m_ImageFolderIn = imageFolderIn;
            m_ImageOutputSampling = imageOutputSampling;
            m_ProgressUpdate = onProgressUpdate;

            m_CameraCalibrationInfo = cameraCalibrationInfo;
        }

        public bool CreateFiles(out string errorMessage)
        {
            if (!ValidateInputs(out errorMessage))
            {
                return false;
            }

            if (!GetImageTimes(out errorMessage))
            {
                return false;
            }

            // Keeps every Nth image by position, starting with the first: a sampling of 3 keeps
            // indices 0, 3, 6 and so on. A sampling of zero makes the modulo throw
            // DivideByZeroException, so it must be at least 1.
            m_OrderedImageFileNamesAndTimes = m_OrderedImageFileNamesAndTimes.Where((x, i) => i % m_ImageOutputSampling == 0).ToList();

            if (!ImageDistanceFiltering.GetAllImageTrajectoryPoints(m_ImagePoseFileCreatorSettings.TrajectoryFileIn, m_OrderedImageFileNamesAndTimes.Select(x => x.Time).ToArray(),
                m_ImagePoseFileCreatorSettings.ScannerType, m_ImagePoseFileCreatorSettings.TrajectoryIndexOffset, out var dict, out errorMessage))
            {
                return false;
            }

            // Drops images that got no trajectory point and follows the dictionary's enumeration
            // order, so each list entry lines up with its dict entry when both go to
            // PoseFileCreator.
            m_OrderedImageFileNamesAndTimes = dict.Select(x => m_OrderedImageFileNamesAndTimes[x.Key]).ToList();

            return new PoseFileCreator(m_ImagePoseFileCreatorSettings, m_OrderedImageFileNamesAndTimes, dict, m_ProgressUpdate).CreatePoses(out errorMessage);
        }

        /// <summary>
        /// The trajectory file is always required; the camera calibration file is checked only when
        /// a path is given.
        /// </summary>
        private bool ValidateInputs(out string errorMessage)
        {
            if (!FileUtilities.ValidateFileForReading(m_ImagePoseFileCreatorSettings.TrajectoryFileIn, "ZEB trajectory", out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_ImageTimingFileIn))
            {
                if (!FileUtilities.ValidateFileForReading(m_ImageTimingFileIn, "image timing", out errorMessage))
                {
                    return false;
                }
            }
            else
            {
                // if no timing file then need an image folder and (diagnostics file or horizon video file)
                if (string.IsNullOrEmpty(m_DiagnosticsFileIn) && string.IsNullOrEmpty(m_HorizonVideoFileIn))
                {
                    errorMessage = "No timing file provided.";
                    return false;
                }
                else if (!string.IsNullOrEmpty(m_DiagnosticsFileIn))
                {
                    if (!FileUtilities.ValidateFileForReading(m_DiagnosticsFileIn, "diagnostics file", out errorMessage))
                    {
                        return false;
                    }
                }
                else if (!FileUtilities.ValidateFileForReading(m_HorizonVideoFileIn, "video file", out errorMessage))
                {
                    return false;
                }

                // The folder is checked only on this branch because image paths come from the
                // timing file when one is given.
                if (!Directory.Exists(m_ImageFolderIn))
                {
                    errorMessage = "Image folder specified does not exist.";
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn) &&
                !FileUtilities.ValidateFileForReading(m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn, "camera calibration", out errorMessage))
            {
                return false;
            }

            return true;
        }

        private bool GetImageTimes(out string errorMessage)
        {
            // File.Exists picks the source, so an empty or null timing path falls through to the
            // folder-based method; ValidateInputs has already rejected a named timing file that
            // cannot be read.
            if (File.Exists(m_ImageTimingFileIn))
            {
                if (ImagePathAndTime.ReadFromFile(m_ImageTimingFileIn, out var imagePathsAndTimes, out errorMessage))
                {
                    // Sorted by time so sampling by position in CreateFiles walks the images in
                    // time order.
                    m_OrderedImageFileNamesAndTimes = imagePathsAndTimes.OrderBy(x => x.Time).ToList();
                    return true;
                }

                return false;
            }

            return GetImageTimesFromFolderAndTimingFile(out errorMessage);
        }

        /// <summary>
        /// Gives each image a time taken from its file name: seconds since midnight of the name's
        /// time of day, minus the video start time, plus one average frame duration.
        /// </summary>
        private bool GetImageTimesFromFolderAndTimingFile(out string errorMessage)
        {
            double startTime = 0;
            double averageFrameDuration = 0;
            // A horizon video file takes precedence; the diagnostics file is read only when no
            // video path is set.
            if (!string.IsNullOrEmpty(m_HorizonVideoFileIn))
            {
                if (!HorizonVideoYamlHandler.GetVideoTimes(m_HorizonVideoFileIn, out startTime, out averageFrameDuration, out errorMessage))
                {
                    return false;
                }
            }
            else if (!DiagnosticsFileHandler.GetVideoTimes(m_DiagnosticsFileIn, out startTime, out averageFrameDuration, out errorMessage))
            {
                return false;
            }

            var imageFilenames = Directory.GetFiles(m_ImageFolderIn);

            if (imageFilenames == null || imageFilenames.Length < 1)
            {
                errorMessage = "No files found in image folder.";
                return false;
            }

            // filter to images only
            var ImageExtensions = new List<string>()
            {
                ".JPG",
                ".BMP",
                ".GIF",
                ".PNG"
            };
            // Extensions are upper-cased before the match, so ".jpg" and ".JPG" both pass and
            // every other file in the folder is ignored.
            var imageFileNames = imageFilenames.Where(x => ImageExtensions.Contains(Path.GetExtension(x).ToUpperInvariant())).ToList();

            if (imageFileNames == null || imageFileNames.Count() < 1)
            {
                errorMessage = "No image files found in image folder.";
                return false;
            }

            // create image times
            var imageTimes = new List<ImagePathAndTime>();
            // The leading 19 characters of each name must match this pattern; anything after them
            // is ignored.
            var datetimeFormatString = "yyMMdd HH_mm_ss_fff";
            var dateTimeFormatlength = datetimeFormatString.Length;
            // create a time provider
            var enGbTimeProvider = new CultureInfo("en-GB");
            foreach (var imageFile in imageFileNames)
            {
                var fileName = Path.GetFileNameWithoutExtension(imageFile);

                // One bad name fails the whole call, so no times are returned for the other images
                // either.
                if (fileName.Length < dateTimeFormatlength)
                {
                    errorMessage = "Image file name too short.";
                    return false;
                }

                // parse the first part of the filename as a datetime - if it doesn't parse we won't create a pose.
                if (!DateTime.TryParseExact(fileName.Substring(0, dateTimeFormatlength), datetimeFormatString, enGbTimeProvider, DateTimeStyles.None, out var dt))
                {
                    errorMessage = "Date and time information in image file name is not the correct format.";
                    return false;
                }

                // The date part is discarded: "14_30_15_250" gives 14*3600 + 30*60 + 15 + 0.25 =
                // 52215.25 seconds, so images taken across midnight wrap back to small values.
                var time = (double)dt.Hour * 3600 + (double)dt.Minute * 60 + (double)dt.Second + (double)dt.Millisecond * 0.001;
                // With startTime 52200 and averageFrameDuration 0.1, the image above gets time
                // 52215.25 - 52200 + 0.1 = 15.35.
                imageTimes.Add(new ImagePathAndTime(time - startTime + averageFrameDuration, imageFile));
            }

            // Directory.GetFiles returns files in no guaranteed order, so the list is sorted by
            // the parsed time.
            m_OrderedImageFileNamesAndTimes = imageTimes.OrderBy(x => x.Time).ToList();

            return true;
        }
        
    }
}
