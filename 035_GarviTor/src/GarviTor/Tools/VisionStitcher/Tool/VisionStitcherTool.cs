/*
 * Runs image stitching from the command line in a fixed order: parse arguments into settings held
 * in fields, check licensing, then hand those settings to a VisionStitcherProcessor. Each stage
 * returns false with an error message, and Main exits with that message at the first failure, so
 * processing only runs after parsing and licensing succeed. A parsed flag decides whether an image
 * pose file is also created. Counts of image files and scripts that could not be deleted are
 * reported as a note rather than as a failure.
 */
using System;
using System.Reflection;
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.PoseFileProcessing;
using GarviTor.Tools.VisionStitcher.Common;
using Stitcher.Common;
using Stitcher.Tool;

using GarviTor.General.Extensions;

namespace GarviTor.Tools.VisionStitcher.Tool {
    public class VisionStitcherTool:LicensedConsole {
        /// <summary>
        /// These settings fields are filled only by ParseCommandLine through out parameters and are
        /// read by ProcessData, so parsing must run first.
        /// </summary>
        private ImageStitchingSettings m_ImageStitchingSettings;
        private ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        private ImageDistanceFilteringSettings m_ImageFilteringSettings;
        /// <summary>
        /// Chooses which processor method ProcessData calls; it stays false unless the options
        /// parser sets it.
        /// </summary>
        private bool m_ShouldCreateImagePoseFile = false;
        private bool m_Verbose = false;
        
        public VisionStitcherTool()
            :base(new VisionStitcherToolInfo()) {

        }

        static void Main(string[] args) {
            VisionStitcherTool tool = new VisionStitcherTool();

            string errorMessage;

            if(! tool.ParseCommandLine(args, out errorMessage)) {
                tool.ExitWithError(errorMessage);
                return;
            }

            if(! tool.CheckLicensing(out errorMessage)) {
                tool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                // The licensing reason is already written to stderr on the line above, so the exit
                // call passes an empty message.
                tool.ExitWithError("");
                return;
            }

            // Captured before processing starts so the closing message can report the elapsed
            // time.
            var now = DateTime.Now;
            tool.WriteToStdOut("Application version: " + ConsoleUtilites.FormatVersion(Assembly.GetExecutingAssembly().GetName().Version));
            tool.WriteToStdOut("Starting Vision stitcher processing...");

            int imageFilesThatCouldntBeDeleted, scriptsThatCouldntBeDeleted;
            if(! tool.ProcessData(out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage)) {
                tool.ExitWithError(errorMessage);
                return;
            }

            // Undeleted files only add a message here; the run still ends through Exit, not
            // ExitWithError.
            if(imageFilesThatCouldntBeDeleted > 0 || scriptsThatCouldntBeDeleted > 0) {
                tool.WriteToStdOut(StitcherUtilities.FilesCouldntBeDeletedMessage(imageFilesThatCouldntBeDeleted,scriptsThatCouldntBeDeleted));
            }

            tool.Exit("Vision stitcher processing complete. " + now.FormatProcessingTime("Elapsed time"));
        }

        private bool ParseCommandLine(string[] args, out string errorMessage) {
            // The release date is reported only when it is set, while the licensing fingerprint is
            // reported every time.
            if(! string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate)) {
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));

            return VisionStitcherOptions.ParseCommandLine(args,m_Logger, out m_ImageStitchingSettings, out m_ImagePoseFileCreatorSettings,out m_ImageFilteringSettings,out m_ShouldCreateImagePoseFile,out m_Verbose, out errorMessage);
        }

        private bool CheckLicensing(out string errorMessage) {
            return( base.CheckLicensing(AppLicensingProperties.ReleaseDate,out errorMessage));
        }

        private bool ProcessData(out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage) {
            // Verbosity is raised only here, after parsing and the licensing check have already
            // run.
            if(m_Verbose) {
                VerbosityLevel = 1;
            }

            // The same logger and all three settings objects go to the processor on both paths;
            // only the called method differs.
            VisionStitcherProcessor processor = new VisionStitcherProcessor(m_Logger, m_ImageStitchingSettings,m_ImagePoseFileCreatorSettings,m_ImageFilteringSettings);

            if(m_ShouldCreateImagePoseFile) {
                return processor.StitchImagesAndCreateImagePoseFile(out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage);
            } else {
                return processor.StitchImagesWithoutCreatingImagePoseFile(out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage);
            }
        }
    }
}
