using GarviTor.General.FileHandling;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.Licensing;
using GarviTor.PoseFileProcessing;
using GarviTor.Utilities.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InstaProcessor.Common.SystemHandling
{
    /// <summary>
    /// Factory to create different camera system processors.
    /// </summary>
    public static class InstaProcessorFactory
    {
        /// <summary>
        /// Create and instance of a Insta360 camera processor. The type is
        /// determind by inspection.
        /// </summary>
        /// <param name="cameraDataFolderPathIn">Where the camera data is</param>
        /// <param name="dotGarvitorFileIn">Pose informattion [optional]</param>
        /// <param name="imagePoseFileCreatorSettings">Settings for .imu file creation</param>
        /// <param name="imageFilteringSettings">Settings for image euler angle filtering</param>
        /// <param name="instaProcessorSettings">Further settings</param>
        /// <param name="additionalTimeOffset">Offset for image timing</param>
        /// <param name="imageTimesFileOut">Where to write image timings</param>
        /// <param name="imageTimesFileIn">Where to read read image timings from</param>
        /// <param name="progressUpdater">Prompt updates (if using Output window)</param>
        /// <param name="warningReporter">Report warnings (if using Error List window)</param>
        /// <param name="errorMessage">Error message if processor could not be created</param>
        /// <returns>The processor, or null if it could not be created</returns>
        internal static InstaSystemProcessor CreateInstaProcessor(string cameraDataFolderPathIn, string dotGarvitorFileIn, 
            ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, ImageDistanceFilteringSettings imageFilteringSettings, 
            InstaProcessorSettings instaProcessorSettings, double additionalTimeOffset, string imageTimesFileOut, string imageTimesFileIn, 
            Action<string> progressUpdater, Action<string> warningReporter, out string errorMessage)
        {
            // Cleared first so a caller reading it after a successful creation never sees an old
            // message.
            errorMessage = string.Empty;
            // Only the top level of the folder is searched; files in subfolders are not
            // considered.
            IEnumerable<string> files = Directory.EnumerateFiles(cameraDataFolderPathIn);
            // Enumeration is lazy, so this check performs the first read of the directory listing.
            if (files.IsNullOrEmpty())
            {
                errorMessage = "No files in the camera data folder.";
                return null;
            }
            // Detection looks only at text files, so a folder holding only images or other data is
            // rejected here.
            IEnumerable<string> textFiles = files.Where(x => FileTypeUtilities.HasFileExtension(x, FileTypeUtilities.TextFileExtension));
            if (textFiles.IsNullOrEmpty())
            {
                errorMessage = "No text files found in the camera data folder.";
                return null;
            }
            // Beta is tested before Alpha, so a folder whose text files match both systems always
            // gets a Beta processor.
            if (InstaBetaProcessor.ContainsBetaSystemFile(textFiles))
            {
                return new InstaBetaProcessor(cameraDataFolderPathIn, dotGarvitorFileIn, imagePoseFileCreatorSettings, imageFilteringSettings, instaProcessorSettings,
                                              additionalTimeOffset, imageTimesFileOut, imageTimesFileIn, progressUpdater, warningReporter);
            }
            else if (InstaAlphaProcessor.ContainsAlphaSystemFile(textFiles))
            {
                return new InstaAlphaProcessor(cameraDataFolderPathIn, dotGarvitorFileIn, imagePoseFileCreatorSettings, imageFilteringSettings, instaProcessorSettings,
                                                  additionalTimeOffset, imageTimesFileOut, imageTimesFileIn, progressUpdater, warningReporter);
            }
            // Reached when text files exist but none identify a known system; a null return always
            // comes with a non-empty message.
            errorMessage = "System type cannot be determined from files in the camera data folder.";
            return null;
        }
    }
}
