/*
 * Handles an Alpha Insta data set that has a single camera. It finds and checks the video files
 * and the three text inputs: camera gyro data, scanner IMU data and image timestamps. It then
 * loads them into the base class dictionaries, always under key 0, and computes one
 * scanner-to-camera time offset. FindAllProcessingFiles sets the file paths that LoadAllData
 * reads. LoadAllData fills the gyro arrays that FindScannerCameraTimeOffsets uses, so these
 * overrides depend on being called in that order. Each step stops at its first failure and returns
 * that step's errorMessage.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.Insta.CSWrapper;
using GarviTor.PoseFileProcessing;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;

using InstaProcessor.Common.FileHandling;

#endregion // Using Directives

namespace InstaProcessor.Common.SystemHandling;

public class InstaAlphaProcessor : InstaSystemProcessor
{
    #region Private members

    /// <summary>
    /// Set by FindAllProcessingFiles and read by ReadCameraHeadingData.
    /// </summary>
    private string m_CameraGyroFilePathIn;
    private string m_ImageRawTimestampsFilePathIn;

    #endregion Private members

    #region Construction / Destruction

    public InstaAlphaProcessor(string cameraDataFolderPathIn, string dotGarvitorFileIn, ImagePoseFileCreatorSettings imagePoseFileCreatorSettings,
        ImageDistanceFilteringSettings imageFilteringSettings, InstaProcessorSettings instaProcessorSettings, double additionalTimeOffset, 
        string imageTimesFileOut, string imageTimesFileIn, Action<string> progressUpdater, Action<string> warningReporter) :
        base(cameraDataFolderPathIn, dotGarvitorFileIn, imagePoseFileCreatorSettings, imageFilteringSettings, instaProcessorSettings, additionalTimeOffset, 
            imageTimesFileOut, imageTimesFileIn, progressUpdater, warningReporter)
    {
        // Set to 3, one for each text file type that FindAllProcessingFiles looks for.
        m_MinimumNumberOfExpectedTextFiles = 3;

        m_ProgressUpdater?.Invoke("Alpha system data set detected.");
    }
    #endregion

    #region New Public Members

    /// <summary>
    /// Treats the data set as Alpha when the text files contain one file whose first line is valid
    /// camera gyro data. The path and the message are discarded.
    /// </summary>
    public static bool ContainsAlphaSystemFile(IEnumerable<string> textFiles)
    {
        return CheckForSingleFileType(textFiles, x => Insta360GyroDataFile.HasValidFirstLine(x), "camera gyro data", out _, out _);
    }

    #endregion

    #region Base Class Overrides

    /// <summary>
    /// Videos are checked first, then gyro, scanner IMU and timestamp files. The first step that
    /// fails returns false with its own message.
    /// </summary>
    protected override bool FindAllProcessingFiles(IEnumerable<string> textFiles, out string errorMessage)
    {
        // VIDEO FILES
        if (!GetVideoFiles(out errorMessage))
            return false;

        // CAMERA GYRO FILES
        if (!CheckForSingleFileType(textFiles, x => Insta360GyroDataFile.HasValidFirstLine(x), "camera gyro data", out m_CameraGyroFilePathIn, out errorMessage))
            return false;

        // SCANNER IMU FILES
        m_ScannerImuDataFileReader = new ScannerIMUDataFile();
        // The reader is created just above because HasValidFirstLine is an instance method, and
        // the lambda would otherwise use an unset field.
        if (!CheckForSingleFileType(textFiles, x => m_ScannerImuDataFileReader.HasValidFirstLine(x), "scanner IMU data", out m_ScannerIMUFilePathIn, out errorMessage))
           return false;

        // IMAGE TIMESTAMPS FILES
        return CheckForSingleFileType(textFiles, x => ImageTimestampDataFile.HasValidFirstLine(x), "image timestamps", out m_ImageRawTimestampsFilePathIn, out errorMessage);
    }

    /// <summary>
    /// Accepts either exactly one left/right lens pair or, when no right lens file exists, exactly
    /// one dual-channel file. The result is stored under key 0. These queries are deferred, so
    /// every Any, Count, First and Contains call runs the name filter and ValidateFileForReading
    /// again.
    /// </summary>
    private bool GetVideoFiles(out string errorMessage)
    {
        // See if there are any right lens recordings
        IEnumerable<string> rightLensVideoStreams = m_VideoFilesInCalibrationDataFolder
            .Where(x => Path.GetFileNameWithoutExtension(x).Contains(InstaConstants.RearOrRightVideoFileID)
                        && FileUtilities.ValidateFileForReading(x, "video", out _));

        if (rightLensVideoStreams.Any())
        {
            // See if there are any left lens recordings
            IEnumerable<string> leftLensVideoStreams = m_VideoFilesInCalibrationDataFolder
                .Where(x => Path.GetFileNameWithoutExtension(x).Contains(InstaConstants.FrontOrLeftVideoFileID)
                            && FileUtilities.ValidateFileForReading(x, "video", out _));

            var rightLensVideoStreamsCount = rightLensVideoStreams.Count();
            var leftLensVideoStreamsCount = leftLensVideoStreams.Count();

            // With counts 1 and 0 this fails here. Equal counts are at least 1 in this branch, so
            // First on the left stream cannot be empty later.
            if (leftLensVideoStreamsCount != rightLensVideoStreamsCount)
            {
                errorMessage = "The number of left lens videos does not match the number of right lens videos.";
                return false;
            }

            if (leftLensVideoStreamsCount > 1)
            {
                errorMessage = "There should only be 1 pair of video streams.";
                return false;
            }

            string leftLensVideoFilePath = leftLensVideoStreams.First();
            // For example, a left file is accepted only if the same name with the left ID replaced
            // by the right ID is among the valid right lens files.
            string rightLensVideoFilePath = leftLensVideoFilePath.Replace(InstaConstants.FrontOrLeftVideoFileID, InstaConstants.RearOrRightVideoFileID);

            if (!rightLensVideoStreams.Contains(rightLensVideoFilePath))
            {
                errorMessage = "Right and left lens video stream IDs do not match.";
                return false;
            }

            // Only one right lens file can reach this line, so First returns the same path that
            // was matched above.
            m_PairedLensVideoFilePaths.Add(0, (leftLensVideoFilePath, rightLensVideoStreams.First()));
        }
        else
        { 
            IEnumerable<string> dualChannelFiles = m_VideoFilesInCalibrationDataFolder
                .Where(x => Path.GetFileNameWithoutExtension(x).Contains(InstaConstants.DualChannelVideoFileID)
                            && FileUtilities.ValidateFileForReading(x, "video", out _));

            // An empty result is rejected here, so First below always finds a dual-channel file.
            if (!dualChannelFiles.Any())
            {
                errorMessage = "No video streams found.";
                return false;
            }

            if (dualChannelFiles.Count() > 1)
            {
                errorMessage = "There should only be video stream.";
                return false;
            }

            m_DualChannelVideoFilePaths.Add(0, dualChannelFiles.First());
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    /// Order matters only for reporting: the first reader that fails ends loading.
    /// </summary>
    protected override bool LoadAllData(out string errorMessage)
    {
        if (!ReadCameraHeadingData(out errorMessage)) 
            return false;

        if (!ReadScannerIMUFile(out errorMessage))
            return false;

        return ReadFrameTimeStamps(out errorMessage);
    }

    private bool ReadCameraHeadingData(out string errorMessage)
    {
        m_ProgressUpdater?.Invoke("Reading camera gyro data from file...");

        if (!Insta360GyroDataFile.ParseGyroDataFile(m_CameraGyroFilePathIn, out List<CameraGyroDataItem>? cameraGyroDataItems, out errorMessage))
            return false;

        // The timestamp and velocity arrays come from the same item list, so index i in each
        // refers to the same gyro sample.
        m_CameraGyroHeadingVelocityTimestampsS = new Dictionary<int, double[]>
            { { 0, cameraGyroDataItems.Select(x => x.DataloggerTimestampS).ToArray() } };
        m_CameraGyroHeadingVelocities = new Dictionary<int, double[]>
            { { 0, cameraGyroDataItems.Select(x => -x.HeadingVelocity).ToArray() } };

        m_ProgressUpdater?.Invoke("Camera gyro data successfully read from file.");

        return true;
    }

    private bool ReadFrameTimeStamps(out string errorMessage)
    {
        m_ProgressUpdater?.Invoke("Reading image frame timestamps from file...");

        if (!ImageTimestampDataFile.ParseImageTimestampFile(m_ImageRawTimestampsFilePathIn, out List<ImageTimestampDataItem>? imageTimestampDataItems, out errorMessage))
            return false;

        // A file that parses successfully but yields no items is still rejected.
        if (imageTimestampDataItems.IsNullOrEmpty())
        {
            errorMessage = $"No valid image times found in the timings file - cannot continue.";
            return false;
        }

        m_FrameTimestamps = new Dictionary<int, double[]>
            { { 0, imageTimestampDataItems.Select(x => x.DataloggerTimestampS).ToArray() } };

        m_ProgressUpdater?.Invoke("Image frame timestamps successfully read from file.");

        return true;
    }

    /// <summary>
    /// Relies on the key 0 gyro arrays that ReadCameraHeadingData filled in LoadAllData.
    /// </summary>
    protected override bool FindScannerCameraTimeOffsets(out string errorMessage)
    {
        bool success = FindScannerCameraTimeOffset("video", m_CameraGyroHeadingVelocityTimestampsS[0], m_CameraGyroHeadingVelocities[0], 
            out double scannerCameraOffsetS, out double correlation, out errorMessage);

        if (!success)
            return false;

        // A call that succeeds can still return an offset flagged as missing, which is reported as
        // too few camera points.
        if (IsMissingScannerCameraTimeOffset(scannerCameraOffsetS))
        {
            errorMessage = "Insufficient points in the camera file to determine camera <-> scanner time offset.";
            return false;
        }

        // Stores the offset together with its correlation as one pair under key 0.
        m_ScannerCameraTimeOffsets = new Dictionary<int, ValueTuple<double, double>> { { 0, new ValueTuple<double, double>(scannerCameraOffsetS, correlation) } };

        return true;
    }

    #endregion Base Class Overrides
}
