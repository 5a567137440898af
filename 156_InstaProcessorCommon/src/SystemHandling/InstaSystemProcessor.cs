/*
 * Turns a folder of 360-camera recordings and a scanner trajectory into a pose file that gives
 * each selected image a time and pose. ProcessCameraData picks one of two paths. Without an image
 * times file it runs the full pipeline: validate inputs, locate files, load data, stitch videos
 * and still images, extract frames and fisheye views, time-align camera and scanner by
 * cross-correlating their heading velocities, then write image times and poses. With an image
 * times file it reads those times and only filters and writes poses. Derived classes supply file
 * discovery, data loading and per-file offset search through abstract and virtual hooks that fill
 * the shared protected dictionaries keyed by file ID. Temporary files and folders are queued in
 * shared lists and removed by CleanUpAndExit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Connect.Viewer;
using GarviTor.DotGarviTorUtilities;
using GarviTor.Ffmpeg.MP4Processing;
using GarviTor.General;
using GarviTor.General.FileHandling;
using GarviTor.General.JsonUtilities;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.DataProcessing;
using GarviTor.Utilities.FileHandling;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.Insta.CSWrapper;
using GarviTor.ImageMagick.Functions;
using GarviTor.PoseFileProcessing;
using GarviTor.Revo.DataProcessing;
using GarviTor.Vision;
using InstaProcessor.Common.FileHandling;
using GarviTor.Vision.Calibration;
using GarviTor.ZEB.Trajectory;

namespace InstaProcessor.Common.SystemHandling
{
    public abstract class InstaSystemProcessor
    {
        //Image stitching.
        private const string s_DefaultStitchedOutputFolderName = "images";
        /// <summary>
        /// Output subfolders are created under an "images" folder next to the trajectory file.
        /// </summary>
        private const string s_StitchedVideoFolder = "stitched-videos";
        private const string s_FisheyeImagesFolder = "fisheye-images";
        private const string s_ExtractedImagesFolder = "panoramas";
        /// <summary>
        /// Grid spacing in seconds used to resample both scanner and camera signals, so both series
        /// share one rate before cross-correlation.
        /// </summary>
        private const double s_TimeIntervalAt100Hz = 0.01;
        private const bool s_OutputH265StitchedFormat = true;
        /// <summary>
        /// printf-style frame name patterns passed to the frame extractor, with six-digit zero
        /// padding; this padding keeps the ordinal string sort used later in numeric order.
        /// </summary>
        private const string s_StandardImageFilePattern = "p%06d.jpg";
        private const string s_RightImageFilePattern = "p%06d_R.jpg";
        private const string s_LeftImageFilePattern = "p%06d_L.jpg";

        //Scanner camera time offset calculation. 
        private const int s_DefaultIMUPointsToMatch = 1000;
        /// <summary>
        /// Below this many resampled camera points (about 2 s at 100 Hz) no offset is computed and
        /// the invalid marker is stored instead.
        /// </summary>
        private const int s_MinimumIMUPointsToMatch = 200;
        /// <summary>
        /// Marker for a missing offset; compare against it only through
        /// IsMissingScannerCameraTimeOffset.
        /// </summary>
        private const double s_InvalidScannerCameraTimeOffset = double.MaxValue;

        /// <summary>
        /// Both the stitched video size and the high-res stitched image size have a 2:1 width to
        /// height ratio.
        /// </summary>
        protected const int s_StitchedVideoHeight = 3840;
        protected const int s_StitchedVideoWidth = 7680;
        protected const int s_StitchedHiResImageHeight = 5952;
        protected const int s_StitchedHiResImageWidth = 11904;

        protected readonly string m_DotGarvitorFileIn;
        private readonly string s_StitchedVideoFileExtension = FileTypeUtilities.MP4FileExtension;
        /// <summary>
        /// Seconds subtracted from every image time before distance filtering and before pose
        /// creation.
        /// </summary>
        private readonly double m_AdditionalTimeOffset;

        private readonly string m_ImageTimesFileOut;
        private readonly string m_ImageTimesFileIn;

        /// <summary>
        /// True when no image times file is given, which selects the full stitching path in
        /// ProcessCameraData.
        /// </summary>
        private readonly bool m_StitchImages;

        protected readonly ImageDistanceFilteringSettings m_ImageFilteringSettings;
        protected readonly ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        protected readonly InstaProcessorSettings m_InstaProcessorSettings;
        protected readonly string m_CameraDataFolderPathIn;
        protected readonly Action<string> m_ProgressUpdater;
        protected readonly Action<string> m_WarningReporter;

        /// <summary>
        /// Scanner IMU times and Y velocities after resampling on the 0.01 s grid; filled by
        /// ResampleScannerIMUData and read by every FindScannerCameraTimeOffset call.
        /// </summary>
        private IEnumerable<double> m_ResampledScannerImuTimes;
        private IEnumerable<double> m_ResampledScannerImuVeolcities;

        // Camera I/O.
        private string m_StitchedVideosFolderPath;
        private string m_ImagesOutputFolderPath;
        private string m_ExtractedImagesFolder;
        private string m_FisheyeImagesFolder;
        /// <summary>
        /// Result of distance filtering, keyed by index into the image list as it stood before
        /// filtering; passed to the pose file creator together with the filtered list.
        /// </summary>
        private Dictionary<int, RevoTrajectoryRPHPoint> m_IndexedTrajectoryPointsAtImages;

        // Camera System Processing Data.
        private Dictionary<int, string> m_StitchedVideoFilePaths = new Dictionary<int, string>();
        /// <summary>
        /// Stitched image paths per file ID: many frames for a video ID, exactly one path for a
        /// high-res image ID.
        /// </summary>
        private Dictionary<int, List<string>> m_StitchedImagesFilePaths = new Dictionary<int, List<string>>();

        /// <summary>
        /// Set by derived classes; FindAllProcessingFiles fails when the camera data folder holds
        /// fewer text files than this.
        /// </summary>
        protected int m_MinimumNumberOfExpectedTextFiles;
        /// <summary>
        /// Paths queued here are deleted, with errors ignored, each time CleanUpAndExit runs.
        /// </summary>
        protected List<string> m_FoldersToBeDeleted = new List<string>();
        protected List<string> m_FilesToBeDeleted = new List<string>();
        /// <summary>
        /// Lazy queries over the camera data folder, assigned in CheckCommonOptions; each
        /// enumeration lists the folder again.
        /// </summary>
        protected IEnumerable<string> m_FilesInCalibrationDataFolder;
        protected IEnumerable<string> m_VideoFilesInCalibrationDataFolder;
        protected string m_ScannerIMUFilePathIn;
        protected ScannerIMUDataFile m_ScannerImuDataFileReader;
        protected List<DataloggerRawIMUItem> m_ScannerImuPoints;

        /// <summary>
        /// Per file ID: time offset added to camera frame times, plus a confidence. The offset may
        /// be the invalid marker when too little camera data existed.
        /// </summary>
        protected Dictionary<int, (double timeOffset, double confidence)> m_ScannerCameraTimeOffsets = new Dictionary<int, (double timeOffset, double confidence)>();

        /// <summary>
        /// Camera gyro heading velocity series per file ID, filled by derived classes and handed to
        /// FindScannerCameraTimeOffset.
        /// </summary>
        protected Dictionary<int, double[]> m_CameraGyroHeadingVelocityTimestampsS;
        protected Dictionary<int, double[]> m_CameraGyroHeadingVelocities;

        /// <summary>
        /// Camera-clock frame times per file ID. CreateImagePathsAndTimes reads entry i for the
        /// i-th sorted image of that ID, so each array must be at least as long as that ID's image
        /// list.
        /// </summary>
        protected Dictionary<int, double[]> m_FrameTimestamps;
        /// <summary>
        /// A dual-channel video is one file whose two streams are extracted as right (first
        /// extraction) and left (stream 1); paired-lens videos are two separate files, lensA giving
        /// right and lensB giving left images.
        /// </summary>
        protected Dictionary<int, string> m_DualChannelVideoFilePaths = new Dictionary<int, string>();
        protected Dictionary<int, (string lensA, string lensB)> m_PairedLensVideoFilePaths = new Dictionary<int, (string lensA, string lensB)>();
        protected Dictionary<int, string> m_HighResImageFilePaths = new Dictionary<int, string>();
        /// <summary>
        /// Image path, time and type list; built here or read from file, then narrowed in place by
        /// distance filtering.
        /// </summary>
        protected List<ImagePathAndTime> m_ImagePathsAndTimes;
        protected string m_ExtractedScannerIMUFilePath;

        /// <summary>
        /// Only stores arguments; all validation happens later, when ProcessCameraData runs.
        /// </summary>
        public InstaSystemProcessor(string cameraDataFolderPathIn, string dotGarvitorFileIn,
            ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, ImageDistanceFilteringSettings imageFilteringSettings,
            InstaProcessorSettings instaProcessorSettings, double additionalTimeOffset, string imageTimesFileOut, string imageTimesFileIn,
            Action<string> progressUpdater, Action<string> warningReporter)
        {
            m_DotGarvitorFileIn = dotGarvitorFileIn;
            m_CameraDataFolderPathIn = cameraDataFolderPathIn;
            m_ImagePoseFileCreatorSettings = imagePoseFileCreatorSettings;
            m_ImageFilteringSettings = imageFilteringSettings;
            m_InstaProcessorSettings = instaProcessorSettings;

            m_AdditionalTimeOffset = additionalTimeOffset;

            m_ImageTimesFileOut = imageTimesFileOut;
            m_ImageTimesFileIn = imageTimesFileIn;

            // A null or empty input times path means times must be derived by stitching and
            // correlation; any other value means they are read from that file.
            m_StitchImages = string.IsNullOrEmpty(imageTimesFileIn);

            m_ProgressUpdater = progressUpdater;
            m_WarningReporter = warningReporter;
        }

        public bool ProcessCameraData(out string errorMessage)
        {
            // If images were not stitched, we already have the time offsets for image poses. 
            if (m_StitchImages) return StitchAndCreatePoses(out errorMessage);
            return CreatePosesOnly(out errorMessage);
        }

        /// <summary>
        /// Reuses times from an earlier stitching run. Times are stored without the additional
        /// offset, so a different offset given now is applied freshly by filtering and pose
        /// creation.
        /// </summary>
        public bool CreatePosesOnly(out string errorMessage)
        {
            m_ProgressUpdater?.Invoke($"Image times file supplied so a new { FileTypeUtilities.GsVisionFileExtension } file will be created without stitching.");

            // These early returns run before anything is queued for deletion, so no cleanup is
            // needed yet.
            if (!CheckCommonOptions(out errorMessage)) return false;
            // Camera type must be set before calibration and pose creation because it changes the
            // pose file creator settings.
            SetParametersBasedOnCameraType();
            if (!GetCameraCalibrationFile(out errorMessage)) return false;
            if (!ImagePathAndTime.ReadFromFile(m_ImageTimesFileIn, out m_ImagePathsAndTimes, out errorMessage)) return false;

            // The diagnostics file is only needed by the distance filter. When filtering is off,
            // no .garvitor export is made.
            if (m_ImageFilteringSettings.DoFiltering)
            {
                if (!GetDiagnosticsFile(out errorMessage)) return CleanUpAndExit(false);
            }

            if (!GetImagePathsAndTimesToProcess(out errorMessage)) return CleanUpAndExit(false);
            if (!CreateGSVisionFile(out errorMessage)) return CleanUpAndExit(false);

            m_ProgressUpdater?.Invoke("Image processing complete.");

            return CleanUpAndExit(true);
        }

        /// <summary>
        /// Exports scanner IMU and diagnostics text from the .garvitor file. It stores the IMU path
        /// in m_ExtractedScannerIMUFilePath and the diagnostics path in the filtering settings,
        /// which the distance filter reads.
        /// </summary>
        private bool GetDiagnosticsFile(out string errorMessage)
        {
            // Each export goes to a uniquely named folder next to the .garvitor file, and the
            // folder is queued for deletion on exit.
            var exportFolderPath = Path.Combine(Path.GetDirectoryName(m_DotGarvitorFileIn), $"Export_{Guid.NewGuid()}");
            // The folder is queued before the export runs, so even a failed export is removed by
            // cleanup.
            m_FoldersToBeDeleted.Add(exportFolderPath);

            string diagnosticsFileOut = default;
            if (!RalnebexExporter.ExtractIMUAndDiagnosticsTxtData(m_DotGarvitorFileIn, exportFolderPath, out m_ExtractedScannerIMUFilePath,
                    out diagnosticsFileOut, out errorMessage)) return false;

            m_ImageFilteringSettings.DiagnosticsFileIn = diagnosticsFileOut;
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Steps depend on earlier results. Frames must exist before time arrays are paired with
        /// them, scanner data must be resampled before offsets are found, and offsets must exist
        /// before image times. The order of frame extraction and still-image stitching also
        /// matters, as noted in ExtractStitchedImages.
        /// </summary>
        private bool StitchAndCreatePoses(out string errorMessage)
        {
            m_ProgressUpdater?.Invoke("Starting image processing...");

            if (!CheckSuppliedOptionsForStitching(out errorMessage)) return false;
            if (!TrajectoryFileUtilities.IsAValidTrajectoryFile(m_ImagePoseFileCreatorSettings.TrajectoryFileIn))
            {
                errorMessage = "Scanner trajectory file is not valid.";
                return false;
            }

            if (!FindAllProcessingFiles(out errorMessage)) return CleanUpAndExit(false);

            m_ProgressUpdater?.Invoke("Loading all processing data...");
            if (!LoadAllData(out errorMessage)) return CleanUpAndExit(false);
            m_ProgressUpdater?.Invoke("All processing data loaded.");

            if (!StitchVideos(out errorMessage)) return CleanUpAndExit(false);
            if (!ExtractLowResFisheyeImages(out errorMessage)) return CleanUpAndExit(false);
            if (!ExtractStitchedImages(out errorMessage)) return CleanUpAndExit(false);
            if (!ExtractHiResFisheyeImages(out errorMessage)) return CleanUpAndExit(false);
            if (!StitchImages(out errorMessage)) return CleanUpAndExit(false);

            if (!ResampleScannerIMUData(out errorMessage)) return CleanUpAndExit(false);
            if (!FindScannerCameraTimeOffsets(out errorMessage)) return CleanUpAndExit(false);
            if (!CreateImagePathsAndTimes(out errorMessage)) return CleanUpAndExit(false);
            if (!GetImagePathsAndTimesToProcess(out errorMessage)) return CleanUpAndExit(false);
            // Written before pose creation and without the additional offset, so a later
            // CreatePosesOnly run can reuse these times.
            if (!ImagePathAndTime.WriteToFile(m_ImageTimesFileOut, m_ImagePathsAndTimes, out errorMessage)) return CleanUpAndExit(false);
            if (!CreateGSVisionFile(out errorMessage)) return CleanUpAndExit(false);

            m_ProgressUpdater?.Invoke("Image processing complete.");

            return CleanUpAndExit(true);
        }

        /// <summary>
        /// Every failure returns its own fixed message in place of the message from the validation
        /// helper.
        /// </summary>
        private bool CheckCommonOptions(out string errorMessage)
        {
            if (string.IsNullOrEmpty(m_CameraDataFolderPathIn) || !Directory.Exists(m_CameraDataFolderPathIn))
            {
                errorMessage = "Valid camera data folder is required.";
                return false;
            }

            // Both queries are lazy; later calls such as SetParametersBasedOnCameraType list the
            // folder again each time they enumerate.
            m_FilesInCalibrationDataFolder = Directory.EnumerateFiles(m_CameraDataFolderPathIn);
            m_VideoFilesInCalibrationDataFolder =
                m_FilesInCalibrationDataFolder.Where(x => x.HasFileExtension(InstaConstants.VideoFileExtensions));

            if ((m_ImagePoseFileCreatorSettings == null) || !FileUtilities.ValidateFileForWriting(m_ImagePoseFileCreatorSettings.GSVisionFileOut, string.Empty, out errorMessage))
            {
                errorMessage = $"{FileTypeUtilities.GsVisionFileExtension} output file path is required.";
                return false;
            }

            if (!FileUtilities.ValidateFileForReading(m_ImagePoseFileCreatorSettings.TrajectoryFileIn, string.Empty, out errorMessage))
            {
                errorMessage = "Scanner trajectory file is required for image time and pose calculations.";
                return false;
            }

            // Read validation is given the ".garvitor" extension, while the other validation calls
            // here pass an empty string.
            if (!FileUtilities.ValidateFileForReading(m_DotGarvitorFileIn, ".garvitor", out errorMessage)) return false;

            errorMessage = string.Empty;
            return true;
        }
        
        /// <summary>
        /// Extends the common checks with an image times output path and with the derived-class
        /// checks in CheckSpecificStitchingFiles.
        /// </summary>
        private bool CheckSuppliedOptionsForStitching(out string errorMessage)
        {
            if (!CheckCommonOptions(out errorMessage)) return false;

            if (!FileUtilities.ValidateFileForWriting(m_ImageTimesFileOut, string.Empty, out errorMessage))
            {
                errorMessage = $"A path for the image times output file is required when stitching.";
                return false;
            }

            return CheckSpecificStitchingFiles(out errorMessage);
        }

        /// <summary>
        /// Hook for derived classes that need extra input files before stitching; the base accepts
        /// everything.
        /// </summary>
        protected virtual bool CheckSpecificStitchingFiles(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Validates folder contents, exports diagnostics, lets the derived class pick its text
        /// files, then prepares a clean output tree next to the trajectory file.
        /// </summary>
        private bool FindAllProcessingFiles(out string errorMessage)
        {
            m_ProgressUpdater?.Invoke("Locating and verifying all input files...");

            if (m_FilesInCalibrationDataFolder.IsNullOrEmpty())
            {
                errorMessage = "No files in the camera data folder.";
                return false;
            }

            if (!GetCameraCalibrationFile(out errorMessage)) return false;

            var filesInCalibrationDataFolderOfType = m_FilesInCalibrationDataFolder.Where(x => x.HasFileExtension(FileTypeUtilities.TextFileExtension));
            // The derived class sets the minimum; for example, a minimum of 3 with two .txt files
            // present fails here.
            if (filesInCalibrationDataFolderOfType.IsNullOrEmpty() || filesInCalibrationDataFolderOfType.Count() < m_MinimumNumberOfExpectedTextFiles)
            {
                errorMessage = $"Insufficient text files found in the camera data folder.";
                return false;
            }

            if (!GetDiagnosticsFile(out errorMessage)) return false;
            // Calls the abstract overload with only the text files; derived classes pick the ones
            // they need from this list.
            if (!FindAllProcessingFiles(filesInCalibrationDataFolderOfType, out errorMessage)) return false;

            m_ImagesOutputFolderPath = Path.Combine(Path.GetDirectoryName(m_ImagePoseFileCreatorSettings.TrajectoryFileIn), s_DefaultStitchedOutputFolderName);
            m_ExtractedImagesFolder = Path.Combine(m_ImagesOutputFolderPath, s_ExtractedImagesFolder);
            m_FisheyeImagesFolder = Path.Combine(m_ImagesOutputFolderPath, s_FisheyeImagesFolder);
            //Delete existing versions of folder (mainly for testing). 
            try
            {
                // Removing old output is required: low-res fisheye counting compares folder file
                // counts, and the high-res renames move files onto fixed names.
                if (Directory.Exists(m_FisheyeImagesFolder)) Directory.Delete(m_FisheyeImagesFolder, true); // Always extract fisheyes.
            }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to delete existing fisheye images folder: {ex.Message}";
                return false;
            }

            try
            {
                // Stitched-frame discovery lists every frame file in this folder, so leftover
                // frames from a previous run would be assigned to the wrong video.
                if (Directory.Exists(m_ExtractedImagesFolder)) Directory.Delete(m_ExtractedImagesFolder, true); // Always stitch images.
            }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to delete existing images folder: {ex.Message}";
                return false;
            }
            
            // Creates the shared "images" parent folder, not the panoramas folder itself.
            try { Directory.CreateDirectory(Path.GetDirectoryName(m_ExtractedImagesFolder)); }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to create folder for images: {ex.Message}";
                return false;
            }

            SetParametersBasedOnCameraType();
            
            m_ProgressUpdater?.Invoke("All input files located and verified.");

            return true;
        }

        /// <summary>
        /// A video whose name contains the rear or right ID marks an X3 camera; otherwise X4 tilted
        /// settings apply. With no video files the count is zero, so the else branch also applies
        /// X4 tilted after the message.
        /// </summary>
        private void SetParametersBasedOnCameraType()
        {
            if (!m_VideoFilesInCalibrationDataFolder.Any())
            {
                m_ProgressUpdater?.Invoke("Cannot determine camera type from camera data folder as no video files found. Assuming default of X4.");
                m_ImagePoseFileCreatorSettings.SetForInstaX4Tilted();
            }

            if (m_VideoFilesInCalibrationDataFolder.Count(x => Path.GetFileNameWithoutExtension(x).Contains(InstaConstants.RearOrRightVideoFileID)) > 0)
            {
                m_ImagePoseFileCreatorSettings.SetForInstaX3();
            }
            else
            {
                m_ImagePoseFileCreatorSettings.SetForInstaX4Tilted();
            }
        }

        /// <summary>
        /// Succeeds only when exactly one file matches and that file passes read validation;
        /// filePathFound stays empty on a count failure.
        /// </summary>
        protected static bool CheckForSingleFileType(IEnumerable<string> fileListToSearch, Func<string, bool> searchPredicate,
            string fileDescription, out string filePathFound, out string errorMessage)
        {
            filePathFound = string.Empty;
            var matchList = fileListToSearch.Where(searchPredicate);
            if (matchList.IsNullOrEmpty())
            {
                errorMessage = $"No {fileDescription} file found in the camera data folder.";
                return false;
            }
            if (matchList.Count() > 1)
            {
                errorMessage = $"More than 1 {fileDescription} file found in the camera data folder.";
                return false;
            }

            filePathFound = matchList.First();
            return FileUtilities.ValidateFileForReading(filePathFound, fileDescription, out errorMessage);
        }

        /// <summary>
        /// Maps file index to path. Files whose index is negative are dropped, and two files with
        /// the same index make ToDictionary throw.
        /// </summary>
        protected Dictionary<int, string> IndexedDictionaryFromFileList(IEnumerable<string> fileList)
            => fileList.Select(x => new KeyValuePair<int, string>(InstaUtilities.GetFileIndexFromFilePath(x), x)).Where(x => x.Key >= 0).OrderBy(x => x.Key)
                .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// Deletion errors are swallowed so cleanup never changes the outcome; the given value is
        /// passed through unchanged.
        /// </summary>
        private bool CleanUpAndExit(bool returnValue)
        {
            foreach (string f in m_FilesToBeDeleted)
            {
                try { File.Delete(f); }
                catch { }
            }

            foreach (string d in m_FoldersToBeDeleted)
            {
                try { Directory.Delete(d, true); }
                catch { }
            }
         
            return returnValue;
        }

        /// <summary>
        /// If no calibration path is configured, every JSON file in the folder is tried and exactly
        /// one must parse as a camera calibration. That path is then written back to the settings,
        /// so pose creation uses the same file.
        /// </summary>
        private bool GetCameraCalibrationFile(out string errorMessage)
        {
            var jsonFileList = m_FilesInCalibrationDataFolder.Where(x => x.HasFileExtension(FileTypeUtilities.JsonFileExtension));

            if (string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn))
            {
                var matchingJsonFileList = new List<string>();
                foreach (var jsonFilePath in jsonFileList)
                {
                    // A JSON file that does not parse is simply skipped; the error message from
                    // the attempt is overwritten below.
                    if (JsonFileIO<CameraCalibrationFile>.ReadFromFile(jsonFilePath, "camera calibration", out errorMessage) != null)
                    {
                        matchingJsonFileList.Add(jsonFilePath);
                    }
                }

                if (matchingJsonFileList.IsNullOrEmpty())
                {
                    errorMessage = "No camera system calibration file found in the camera data folder.";
                    return false;
                }
                if (matchingJsonFileList.Count > 1)
                {
                    errorMessage = "More than 1 camera system calibration file found in the camera data folder.";
                    return false;
                }

                m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn = matchingJsonFileList.First();
            }
            else
            {
                if (JsonFileIO<CameraCalibrationFile>.ReadFromFile(m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn,
                        "camera calibration", out errorMessage) == null)
                {
                    errorMessage = "Invalid camera system calibration file specified.";
                    return false;
                }

                m_ProgressUpdater?.Invoke("User specified camera calibration file to be used.");
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// A file ID counts as video when it is in either video dictionary; any other ID is treated
        /// as a high-res still image.
        /// </summary>
        protected bool IsVideoID(int iD) => m_DualChannelVideoFilePaths.ContainsKey(iD) || m_PairedLensVideoFilePaths.ContainsKey(iD);

        /// <summary>
        /// Stitches each high-res dual-fisheye image to 11904x5952 and records it under its file
        /// ID, so CreateImagePathsAndTimes can time it with frame timestamp index 0.
        /// </summary>
        private bool StitchImages(out string errorMessage)
        {
            if (m_HighResImageFilePaths.IsNullOrEmpty())
            {
                errorMessage = string.Empty;
                return true;
            }

            m_ProgressUpdater?.Invoke("Starting image stitching...");

            var count = 0;
            foreach (var mediumResImagePathAndLensID in m_HighResImageFilePaths)
            {
                // Names use an "sh" prefix and a running count, so the first image becomes
                // sh000000, which cannot collide with the "p" frames from videos.
                var stitchedImagePath = Path.Combine(m_ExtractedImagesFolder, $"sh{count:000000}{AllFramesExtractor.FrameFileExtension}");
                if (!InstaCSWrapper.StitchImages(mediumResImagePathAndLensID.Value, stitchedImagePath, s_StitchedHiResImageWidth, s_StitchedHiResImageHeight,
                        out errorMessage)) return false;

                count++;
                m_StitchedImagesFilePaths.Add(mediumResImagePathAndLensID.Key, new List<string> { stitchedImagePath });
            }

            m_ProgressUpdater?.Invoke("Image stitching complete.");
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Runs only when fisheye output is on. Each high-res image is split into two files, which
        /// are renamed to indexed left and right names.
        /// </summary>
        private bool ExtractHiResFisheyeImages(out string errorMessage)
        {
            if (!m_InstaProcessorSettings.OutputFisheyeImages)
            {
                errorMessage = string.Empty;
                return true;
            }

            if (m_HighResImageFilePaths.IsNullOrEmpty())
            {
                errorMessage = string.Empty;
                return true;
            }

            m_ProgressUpdater?.Invoke("Starting high resolution fisheye image splitting...");

            //Ensure that fisheye, image folders exist.
            try { Directory.CreateDirectory(m_FisheyeImagesFolder); }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to create folder for high resolution fisheye images: {ex.Message}";
                return false;
            }

            var count = 0;
            var outputPath = Path.Combine(m_FisheyeImagesFolder, "image%d.jpg");
            foreach (var kvp in m_HighResImageFilePaths)
            {
                // Extract left, right fisheyes.
                if (!Split.IMSplit(kvp.Value, 2, 1, outputPath, m_ProgressUpdater, out errorMessage)) return false;
                // File.Move throws if the target exists, which is why FindAllProcessingFiles
                // empties the fisheye folder first.
                File.Move(Path.Combine(m_FisheyeImagesFolder, $"image0.jpg" ), Path.Combine(m_FisheyeImagesFolder, $"sh{count:000000}_L.jpg"));
                File.Move(Path.Combine(m_FisheyeImagesFolder, $"image1.jpg"), Path.Combine(m_FisheyeImagesFolder, $"sh{count:000000}_R.jpg"));
                count++;
            }

            errorMessage = string.Empty;
            return true;
        }
        /// <summary>
        /// Deletes any previous stitched-videos folder, then stitches every dual-channel and
        /// paired-lens video to 7680x3840 MP4. Each output path is recorded under its file ID.
        /// </summary>
        private bool StitchVideos(out string errorMessage)
        {
            if (m_DualChannelVideoFilePaths.IsNullOrEmpty() && m_PairedLensVideoFilePaths.IsNullOrEmpty())
            {
                errorMessage = string.Empty;
                return true;
            }

            m_ProgressUpdater?.Invoke("Starting video stitching...");
            m_StitchedVideosFolderPath = Path.Combine(m_ImagesOutputFolderPath, s_StitchedVideoFolder);
            try
            {
                if (Directory.Exists(m_StitchedVideosFolderPath)) Directory.Delete(m_StitchedVideosFolderPath, true);
            }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to delete existing folder for stitched videos: {ex.Message}";
                return false;
            }
            
            try { Directory.CreateDirectory(Path.GetDirectoryName(m_StitchedVideosFolderPath)); }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to create folder for stitched videos: {ex.Message}";
                return false;
            }

            foreach (var kvp in m_DualChannelVideoFilePaths)
            {
                var outputFilePath = Path.Combine(m_StitchedVideosFolderPath,
                    Path.ChangeExtension(Path.GetFileNameWithoutExtension(kvp.Value), s_StitchedVideoFileExtension));

                // Output should be .mp4 with H265 format.
                if (!InstaCSWrapper.StitchVideo(kvp.Value, outputFilePath, s_StitchedVideoWidth, s_StitchedVideoHeight, s_OutputH265StitchedFormat,
                        UpdateStitchProgress, out errorMessage)) return false;

                m_StitchedVideoFilePaths.Add(kvp.Key, outputFilePath);
            }

            foreach (var kvp in m_PairedLensVideoFilePaths)
            {
                var outputFilePath = Path.Combine(m_StitchedVideosFolderPath,
                    Path.ChangeExtension(Path.GetFileNameWithoutExtension(kvp.Value.lensA), s_StitchedVideoFileExtension));

                // Output should be .mp4 with H265 format.
                if (!InstaCSWrapper.StitchVideos(kvp.Value.lensA, kvp.Value.lensB, outputFilePath, s_StitchedVideoWidth, s_StitchedVideoHeight,
                        UpdateStitchProgress, out errorMessage)) return false;

                m_StitchedVideoFilePaths.Add(kvp.Key, outputFilePath);
            }

            m_ProgressUpdater?.Invoke("Video stitching complete.");
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Extracts raw lens frames from every video into the fisheye folder. Files produced by
        /// each call are counted by the change in the folder's file count, so the folder must hold
        /// nothing else while this runs.
        /// </summary>
        private bool ExtractLowResFisheyeImages(out string errorMessage)
        {
            if (!m_InstaProcessorSettings.OutputFisheyeImages)
            {
                errorMessage = string.Empty;
                return true;
            }

            m_ProgressUpdater?.Invoke("Starting low resolution fisheye image extraction...");

            const AllFramesExtractor.JpegQuality quality = AllFramesExtractor.JpegQuality.Medium;
            //Ensure that fisheye images folder exists.
            try { Directory.CreateDirectory(m_FisheyeImagesFolder); }
            catch (Exception ex)
            {
                errorMessage = $"Error trying to create folder for low resolution fisheye images: {ex.Message}";
                return false;
            }

            var lowResStartingFrameNumber = 0;
            // For example, with 0 files to start and a first video giving 500 right and 500 left
            // frames, the counts are 500 and 500. The base becomes 1000 and the next video starts
            // numbering at 500.
            var filesBeforeExtraction = Directory.GetFiles(m_FisheyeImagesFolder).Length;
            foreach (var kvp in m_DualChannelVideoFilePaths)
            {
                // Extract left, right fisheyes.
                var frameExtractor = new AllFramesExtractor(kvp.Value, m_FisheyeImagesFolder, m_ProgressUpdater, quality);
                if (!frameExtractor.ExtractFrames(lowResStartingFrameNumber, s_RightImageFilePattern, out errorMessage)) return false;
                var rightImageCount = Directory.GetFiles(m_FisheyeImagesFolder).Length - filesBeforeExtraction;

                // The same extractor is reused with stream 1 for the left lens of the single
                // dual-channel file.
                frameExtractor.StreamToExtract = 1;
                if (!frameExtractor.ExtractFrames(lowResStartingFrameNumber, s_LeftImageFilePattern, out errorMessage)) return false;
                var leftImageCount = Directory.GetFiles(m_FisheyeImagesFolder).Length - filesBeforeExtraction - rightImageCount;

                // Left and right frames share numbers, so unequal counts would leave unmatched
                // pairs.
                if (rightImageCount != leftImageCount)
                {
                    errorMessage = $"Extracted left fisheye image count ({leftImageCount}) does not match right fisheye image count ({rightImageCount})";
                    return false;
                }

                filesBeforeExtraction += rightImageCount + leftImageCount; // Add to the current number of images in folder, to get total number of image files.
                // The running frame number is passed as the start index, so names from the next
                // video continue the sequence.
                lowResStartingFrameNumber += rightImageCount;
            }

            foreach (var kvp in m_PairedLensVideoFilePaths)
            {
                // Extract left, right fisheyes.
                var frameExtractor = new AllFramesExtractor(kvp.Value.lensA, m_FisheyeImagesFolder, m_ProgressUpdater, quality);
                if (!frameExtractor.ExtractFrames(lowResStartingFrameNumber, s_RightImageFilePattern, out errorMessage)) return false;
                var rightImageCount = Directory.GetFiles(m_FisheyeImagesFolder).Length - filesBeforeExtraction;

                frameExtractor = new AllFramesExtractor(kvp.Value.lensB, m_FisheyeImagesFolder, m_ProgressUpdater, quality);
                if (!frameExtractor.ExtractFrames(lowResStartingFrameNumber, s_LeftImageFilePattern, out errorMessage)) return false;
                var leftImageCount = Directory.GetFiles(m_FisheyeImagesFolder).Length - filesBeforeExtraction - rightImageCount;

                if (rightImageCount != leftImageCount)
                {
                    errorMessage = $"Extracted left fisheye image count ({leftImageCount}) does not match right fisheye image count ({rightImageCount})";
                    return false;
                }

                filesBeforeExtraction += rightImageCount + leftImageCount; // Add to the current number of images in folder, to get total number of image files.
                lowResStartingFrameNumber += rightImageCount;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Extracts frames from each stitched video in turn and assigns the new files to that
        /// video's ID. Running before StitchImages matters, because that method writes files with
        /// the same extension into the same folder, and they would be counted here.
        /// </summary>
        private bool ExtractStitchedImages(out string errorMessage)
        {
            m_ProgressUpdater?.Invoke("Starting frame extraction...");

            var filesBeforeExtraction = 0;
            const AllFramesExtractor.JpegQuality quality = AllFramesExtractor.JpegQuality.Medium;
            var existingImagePaths = new List<string>();
            foreach (var kvp in m_StitchedVideoFilePaths)
            {
                var frameExtractor = new AllFramesExtractor(kvp.Value, m_ExtractedImagesFolder, m_ProgressUpdater, quality);
                if (!frameExtractor.ExtractFrames(filesBeforeExtraction, s_StandardImageFilePattern, out errorMessage)) return false;

                // Lists all frame files after each extraction, sorted by name; the set difference
                // from the previous listing gives this video's frames.
                var stitchedImagePaths = Directory.EnumerateFiles(m_ExtractedImagesFolder).Where(x =>
                        Path.GetExtension(x).Equals(AllFramesExtractor.FrameFileExtension, StringComparison.CurrentCultureIgnoreCase))
                    .OrderBy(x => Path.GetFileNameWithoutExtension(x)).ToList();

                var newImagePaths = stitchedImagePaths;
                // For example, 300 frames from the first video and 550 files after the second
                // leave 250 new paths for the second.
                if (existingImagePaths.Count > 0) newImagePaths = stitchedImagePaths.Except(existingImagePaths).ToList();

                m_StitchedImagesFilePaths.Add(kvp.Key, newImagePaths);

                m_ProgressUpdater?.Invoke($"{ newImagePaths.Count } images extracted from { Path.GetFileNameWithoutExtension(kvp.Value) }");
                existingImagePaths = stitchedImagePaths;
                // Next video numbers from the total so far, so 300 here means it starts at
                // p000300.
                filesBeforeExtraction = stitchedImagePaths.Count;
            }

            m_ProgressUpdater?.Invoke($"Frame extraction complete: { filesBeforeExtraction } images extracted.");
            
            // Stitched videos are only intermediate, so their folder is removed at cleanup.
            m_FoldersToBeDeleted.Add(m_StitchedVideosFolderPath);

            errorMessage = string.Empty;
            return true;
        }

        private void UpdateStitchProgress(string stitchProgress) => m_ProgressUpdater?.Invoke("Stitch Progress = " + stitchProgress);

        /// <summary>
        /// Derived classes pick their files from the text file list and fill the video, image and
        /// IMU path fields.
        /// </summary>
        protected abstract bool FindAllProcessingFiles(IEnumerable<string> textFiles, out string errorMessage);

        /// <summary>
        /// Derived classes must fill m_ScannerCameraTimeOffsets for every stitched file ID, usually
        /// through FindScannerCameraTimeOffset.
        /// </summary>
        protected abstract bool FindScannerCameraTimeOffsets(out string errorMessage);

        /// <summary>
        /// Derived classes load the IMU data, gyro series and frame timestamps used by the later
        /// steps.
        /// </summary>
        protected abstract bool LoadAllData(out string errorMessage);

        /// <summary>
        /// Needs m_ScannerImuDataFileReader and m_ScannerIMUFilePathIn set by the derived class;
        /// fills m_ScannerImuPoints.
        /// </summary>
        protected bool ReadScannerIMUFile(out string errorMessage)
        {
            m_ProgressUpdater?.Invoke("Reading scanner IMU data...");
            if (!m_ScannerImuDataFileReader.ParseRawImuFile(m_ScannerIMUFilePathIn, out m_ScannerImuPoints, out errorMessage)) return false;
            m_ProgressUpdater?.Invoke("Scanner IMU data successfully read from file.");

            return true;
        }

        /// <summary>
        /// Resamples scanner Y velocity against time on the 0.01 s grid. It must run after the IMU
        /// points are loaded and before any offset search.
        /// </summary>
        private bool ResampleScannerIMUData(out string errorMessage)
        {
            if (!Interpolation.ResampleOnFixedX(m_ScannerImuPoints.Select(x => x.TimeS), m_ScannerImuPoints.Select(x => x.VelocityY), s_TimeIntervalAt100Hz,
                    out m_ResampledScannerImuTimes, out m_ResampledScannerImuVeolcities, out errorMessage))
                return false;
            return true;
        }

        /// <summary>
        /// Gives the offset that maps this camera file's clock onto scanner time. A true return
        /// with the invalid marker means the file was too short to correlate; callers test it with
        /// IsMissingScannerCameraTimeOffset.
        /// </summary>
        protected bool FindScannerCameraTimeOffset(string fileID, IEnumerable<double> cameraGyroHeadingVelocityTimestampsS, IEnumerable<double> cameraGyroHeadingVelocities, 
            out double scannerCameraTimeOffset, out double percentageMatch, out string errorMessage)
        {
            m_ProgressUpdater?.Invoke($"Calculating scanner <-> camera time offset for {fileID}...");
            scannerCameraTimeOffset = 0.0;
            percentageMatch = 0.0;

            // ... we resample Camera gyro heading data at 100 Hz to remove gaps in camera data and allow for matching rates
            // w/ scanner data.
            if (!Interpolation.ResampleOnFixedX(cameraGyroHeadingVelocityTimestampsS, cameraGyroHeadingVelocities, s_TimeIntervalAt100Hz,
                    out var resampledCameraGyroTimes, out var resampledCameraGyroVelocities, out errorMessage)) return false;

            // if here... we use 1000 points. If less than 200 points ... we flag as an issue (size ~ 2 seconds - although we had an issue 
            // with tail off and false matches. 
            var numberOfPointsToUseForCorrelation = s_DefaultIMUPointsToMatch;
            if (resampledCameraGyroTimes.Count() < s_MinimumIMUPointsToMatch)
            {
                scannerCameraTimeOffset = s_InvalidScannerCameraTimeOffset;
                return true;
            }

            // The window is capped at the available data; for example, 750 resampled points gives
            // a 750-point window, while 150 points would already have returned the marker.
            if (resampledCameraGyroTimes.Count() < numberOfPointsToUseForCorrelation)
                numberOfPointsToUseForCorrelation = resampledCameraGyroTimes.Count();

            // Assumption: ResampledCameraGyroTimes is superset of ResampledIMUTimes
            if (!CrossCorrelation.FindTimeOffset(m_ResampledScannerImuVeolcities.ToArray(), resampledCameraGyroVelocities.ToArray(),
                m_ResampledScannerImuTimes.ToArray(), resampledCameraGyroTimes.ToArray(), out scannerCameraTimeOffset, out percentageMatch,
                out errorMessage, numberOfPointsToUseForCorrelation)) return false;

            m_ProgressUpdater?.Invoke($"Scanner <-> camera time offset for {fileID} calculated as {scannerCameraTimeOffset:F3}s with " +
                                      $"{percentageMatch:F1}% confidence.");
            return true;
        }

        protected bool IsMissingScannerCameraTimeOffset(double offset) => offset == s_InvalidScannerCameraTimeOffset;

        /// <summary>
        /// Builds one time entry per stitched image, in file ID order. Time is the camera frame
        /// timestamp plus that file's offset; for example, 12.50 s plus an offset of 3.25 s gives
        /// 15.75 s.
        /// </summary>
        private bool CreateImagePathsAndTimes(out string errorMessage)
        {
            //Create fisheye, stitched image paths from fileIDs.
            //Get image times.
            m_ImagePathsAndTimes = new List<ImagePathAndTime>();
            m_StitchedImagesFilePaths = m_StitchedImagesFilePaths.OrderBy(x => x.Key).ToDictionary(p => p.Key, p => p.Value);
            foreach (var idAndFilePathStitched in m_StitchedImagesFilePaths)
            {
                // Indexing throws if an ID has no offset entry, so FindScannerCameraTimeOffsets
                // must cover every stitched ID.
                var scannerCameraOffset = m_ScannerCameraTimeOffsets[idAndFilePathStitched.Key].Item1;
                var imageType = IsVideoID(idAndFilePathStitched.Key) ? ConnectImagePoseFile.ImageType.VideoFrame : ConnectImagePoseFile.ImageType.HighResImage;
                // Zero-padded names make this ordinal sort match frame order, so index i lines up
                // with the i-th frame timestamp.
                var orderedStitchedFilePaths = idAndFilePathStitched.Value.OrderBy(x => x).ToList();
                for (var i = 0; i < orderedStitchedFilePaths.Count; i++)
                {
                    var time = m_FrameTimestamps[idAndFilePathStitched.Key][i] + scannerCameraOffset;
                    m_ImagePathsAndTimes.Add(new ImagePathAndTime(time, orderedStitchedFilePaths[i], imageType));
                }
            }

            return CategoriseImagePathsAndTimes(out errorMessage);
        }

        /// <summary>
        /// Hook run once the full list exists, letting derived classes adjust or classify entries;
        /// the base leaves them unchanged.
        /// </summary>
        protected virtual bool CategoriseImagePathsAndTimes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }
        /// <summary>
        /// Filters images by distance along the trajectory using times shifted by the additional
        /// offset; for example, 15.75 s with a 0.2 s offset is filtered at 15.55 s. The list is
        /// then replaced by the selected entries.
        /// </summary>
        private bool GetImagePathsAndTimesToProcess(out string errorMessage)
        {
            //Find image time based on settings.
            var imageDistanceFilter = new ImageDistanceFiltering(m_ImagePathsAndTimes.Select(x => x.Time - m_AdditionalTimeOffset).ToArray(),
                m_ImageFilteringSettings, m_ProgressUpdater,
                m_WarningReporter, m_ImagePathsAndTimes.Select(x => x.ImageType).ToArray());

            // Get image paths that fit the filtering criteria.
            if (!imageDistanceFilter.ChooseImagesToProcess(out m_IndexedTrajectoryPointsAtImages, out errorMessage)) return false;
            // Keys are indices into the unfiltered list, so this must read the list before it is
            // reassigned.
            m_ImagePathsAndTimes = m_IndexedTrajectoryPointsAtImages.Select(x => m_ImagePathsAndTimes[x.Key]).ToList();
            return true;
        }
        
        /// <summary>
        /// Passes copies with the additional offset subtracted; the stored list keeps unshifted
        /// times, matching what was written to the image times file.
        /// </summary>
        private bool CreateGSVisionFile(out string errorMessage)
        {
            m_ImagePoseFileCreatorSettings.ScannerTypeForMetadata = PoseFileScannerType.ENABLED;
            var poseFileCreator = new PoseFileCreator(m_ImagePoseFileCreatorSettings, m_ImagePathsAndTimes.Select(x => new ImagePathAndTime(x.Time - m_AdditionalTimeOffset,
                x.FilePath, x.ImageType)).ToList(), m_IndexedTrajectoryPointsAtImages, m_ProgressUpdater);

            return poseFileCreator.CreatePoses(out errorMessage);
        }
    }
}
