/*
 * Command-line entry point that turns arguments into stitching options, checks the licence, then
 * stitches the images from a folder of camera files into an output folder that it clears first.
 * Main runs three steps in order. ParseCommandLine fills the camera-folder, stitch-options and
 * trusted-storage fields, CheckLicensing defers to the base class, and DoStitching reads the
 * fields set during parsing. A failing step ends the process through the base class's exit methods
 * before any later step runs. DoStitching returns 0 or 1, which is passed on as the exit result,
 * and its message goes to stdout or stderr to match.
 */
using System;
using System.IO;
using System.Reflection;

using McMaster.Extensions.CommandLineUtils;

using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Revo.ZebDiscovery.ImageStitcher.Tool
{
    /// <summary>
    /// Console tool built on DiscoConsoleBase; the fields below are written only by
    /// ParseCommandLine and must be set before DoStitching reads them.
    /// </summary>
    public class ImageStitcherTool : DiscoConsoleBase
    {
        /// <summary>
        /// Each option has a short and a long switch, joined with "|" into the template the
        /// command-line parser expects.
        /// </summary>
        private const string s_CameraFilesFolderShortSwitch = "-c";
        private const string s_CameraFilesFolderLongSwitch = "--cameraFolder";

        private const string s_ImageCountSpacingShortSwitch = "-f";
        private const string s_ImageCountSpacingLongSwitch = "--frameSpacing";

        private const string s_DistanceSpacingShortSwitch = "-d";
        private const string s_DistanceSpacingLongSwitch = "--distanceSpacing";

        private const string s_FramesSkippedAtStartShortSwitch = "-s";
        private const string s_FramesSkippedAtStartLongSwitch = "--skipAtStart";

        private const string s_NumberOfThreadsShortSwitch = "-p";
        private const string s_NumberOfThreadsLongSwitch = "--parallelProcesses";

        private const string s_FastStitchShortSwitch = "-r";
        private const string s_FastStitchLongSwitch = "--rapidStitch";

        private const string s_JpegQualityShortSwitch = "-q";
        private const string s_JpegQualityLongSwitch = "--jpegQuality";

        private const string s_IndexedFileNamesShortSwitch = "-i";
        private const string s_IndexedFileNamesLongSwitch = "--indexedFileNames";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";



        /// <summary>
        /// Source folder chosen on the command line; the stitch output folder is derived from it in
        /// DoStitching.
        /// </summary>
        private string m_CameraFilesFolder;

        /// <summary>
        /// Starts from StitcherOptions.CreateDefaultOptions, with only the switches the user
        /// supplied overriding it.
        /// </summary>
        private StitcherOptions m_StitchOptions;

        private string m_TrustedStorageFolder;

        public ImageStitcherTool() :
            base(new ImageStitchingToolInfo())
        {
        }

        /// <summary>
        /// Order matters: options must be parsed before the licence check and stitching, and each
        /// failure returns at once so no stitching starts.
        /// </summary>
        private static void Main(string[] args)
        {
            ImageStitcherTool tool = new ImageStitcherTool();

            // Parse inputs
            if (!tool.ParseCommandLine(args))
            {
                // Parse problems and help text are written during parsing, so no extra message is
                // given here.
                tool.ExitWithError("");
                return;
            }

            // Check licence
            string errorMessage = "";
            if (!tool.CheckLicensing(out errorMessage))
            {
                tool.ExitWithError("Cannot process due to licensing issue: " + errorMessage);
                return;
            }

            int result;
            string message;

            result = tool.DoStitching(out message);

            // A non-empty message goes to stdout when stitching returned 0 and to stderr
            // otherwise.
            if (!string.IsNullOrEmpty(message))
            {
                if (result == 0)
                {
                    tool.WriteToStdOut(message);
                }
                else
                {
                    tool.WriteToStdErr(message);
                }
            }

            // Ends the process with DoStitching's result, 0 on success or 1 on failure.
            tool.ExitWithSpecificError(result, "");
        }

        private bool ParseCommandLine(string[] args)
        {
            // Output version
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }

            // Output Fingerprint
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            // Parse command line options
            CommandLineApplication app = new CommandLineApplication();
            app.HelpOption();

            // The help text takes its program name from the executing assembly's name.
            app.Name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = (new ImageStitchingToolInfo()).ApplicationTitle + " Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // IsRequired(false, ...) makes this option mandatory and rejects an empty value; the
            // folder must also already exist.
            CommandOption cameraFilesFolderOption =
                app.Option(s_CameraFilesFolderShortSwitch + "|" + s_CameraFilesFolderLongSwitch + " <CameraFilesFolder>", "The folder containing the camera files to process.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a camera files folder.")
                .Accepts(v => v.ExistingDirectory());
            // Count and distance spacing exclude each other; that rule is checked after parsing,
            // not by the parser.
            CommandOption<int> imageCountSpacingOption =
                app.Option<int>(s_ImageCountSpacingShortSwitch + "|" + s_ImageCountSpacingLongSwitch + " <ImageCountSpacing>", "Every Nth frame will be extracted. Default is 1fps. (Define Image Count OR Distance Spacing.)", CommandOptionType.SingleValue)
                .Accepts(v => v.Range(1, 1000));
            CommandOption<double> distanceSpacingOption =
                app.Option<double>(s_DistanceSpacingShortSwitch + "|" + s_DistanceSpacingLongSwitch + " <DistanceSpacing>", "The required distance between extracted images (m). (Define Image Count OR Distance Spacing.)", CommandOptionType.SingleValue)
                .Accepts(v => v.Range(0.00001, 1000.0));
            // Accepted values run from 1 to 1000; leaving the switch out keeps the count from the
            // default options.
            CommandOption<int> framesSkippedAtStartOption =
                app.Option<int>(s_FramesSkippedAtStartShortSwitch + "|" + s_FramesSkippedAtStartLongSwitch + " <FramesSkippedAtStart>", "The number of frames to skip at start. Default is 0.", CommandOptionType.SingleValue)
                .Accepts(v => v.Range(1, 1000));
            // Range 0 to 255 matches the byte it is cast to later, so every accepted value fits.
            CommandOption<int> numberOfThreadsOption =
                app.Option<int>(s_NumberOfThreadsShortSwitch + "|" + s_NumberOfThreadsLongSwitch + " <ParallelProcesses>", "The number of parallel processes to run (specify 0 for automatic selection). Default is 2.", CommandOptionType.SingleValue)
                .Accepts(v => v.Range(0, 255));
            // NoValue switches are flags: only their presence is tested through HasValue.
            CommandOption fastStitchOption =
                app.Option(s_FastStitchShortSwitch + "|" + s_FastStitchLongSwitch + " <RapidStitch>", "Include this switch (no parameters) to perform rapid stitching (image quality may be reduced). Default is standard stitching.", CommandOptionType.NoValue);
            CommandOption<int> jpegQualityOption =
                app.Option<int>(s_JpegQualityShortSwitch + "|" + s_JpegQualityLongSwitch + " <JPEGQuality>", "The JPEG quality as a percentage. Default is 100%.", CommandOptionType.SingleValue)
                .Accepts(v => v.Range(1, 100));
            CommandOption indexedFileNamesOption =
                app.Option(s_IndexedFileNamesShortSwitch + "|" + s_IndexedFileNamesLongSwitch + " <IndexedFileNames>", "Include this switch (no parameters) to name image files with indices. Default is to use capture ID with date and time.", CommandOptionType.NoValue);
            CommandOption trustedStorageOption =
                app.Option(s_TrustedStorageShortSwitch + "|" + s_TrustedStorageLongSwitch + " <TrustedStorageLocation>", "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(v => v.ExistingDirectory());

            // The parser runs OnExecute only once parsing and validation succeed. When help is
            // shown, it returns without calling OnExecute, so gotValues stays false and parsing
            // reports failure.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // A non-zero result means the parser rejected an argument, for example a value
                // outside its accepted range.
                if (app.Execute(args) != 0 || !gotValues)
                {
                    return false;
                }

                // Giving both spacings is an error, so the spacing type set below is never
                // overwritten by the other branch.
                if (imageCountSpacingOption.HasValue() && distanceSpacingOption.HasValue())
                {
                    WriteToStdErr("Cannot define Image Count Spacing AND Distance Spacing.");
                    return false;
                }

                // Defaults are created only after validation, then overridden one option at a
                // time.
                m_StitchOptions = StitcherOptions.CreateDefaultOptions();

                m_CameraFilesFolder = cameraFilesFolderOption.Value();

                if (imageCountSpacingOption.HasValue())
                {
                    m_StitchOptions.ImageSpacingType = StitcherOptions.ImageSpacing.CountBased;
                    // Count-based spacing keeps every Nth frame, for example -f 5 sets a
                    // decimation of 5.
                    m_StitchOptions.ImageDecimation = imageCountSpacingOption.ParsedValue;
                }

                if (distanceSpacingOption.HasValue())
                {
                    m_StitchOptions.ImageSpacingType = StitcherOptions.ImageSpacing.DistanceBased;
                    // The double from the parser is narrowed to float for the options.
                    m_StitchOptions.DistanceSpacing = (float)distanceSpacingOption.ParsedValue;
                }

                if (framesSkippedAtStartOption.HasValue())
                {
                    // Values from 1 to 1000 are positive, so the cast to uint keeps them
                    // unchanged.
                    m_StitchOptions.FramesSkippedAtStart = (uint)framesSkippedAtStartOption.ParsedValue;
                }

                if (numberOfThreadsOption.HasValue())
                {
                    m_StitchOptions.NumberOfThreads = (byte)numberOfThreadsOption.ParsedValue;
                }

                if (fastStitchOption.HasValue())
                {
                    m_StitchOptions.UseFastStitch = true;
                }

                if (jpegQualityOption.HasValue())
                {
                    m_StitchOptions.JpegQuality = (uint)jpegQualityOption.ParsedValue;
                }

                if (indexedFileNamesOption.HasValue())
                {
                    // The indexed-names flag works by turning off the time-based file naming.
                    m_StitchOptions.UtcTimeInImageFileName = false;
                }

                m_TrustedStorageFolder = trustedStorageOption.Value();
            }
            catch (Exception ex)
            {
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }

            return true;
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Licensing is checked against the same release date printed as the version.
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        /// <summary>
        /// Returns 0 on success and 1 on any failure, with a message set on every path.
        /// </summary>
        private int DoStitching(out string message)
        {
            // Stitch to directory
            string stitchToFolder = ImageStitching.ImageFolderPath(m_CameraFilesFolder);

            // Any existing output folder is removed recursively first, so results from an earlier
            // run are not mixed with the new images.
            if (Directory.Exists(stitchToFolder))
            {
                try
                {
                    Directory.Delete(stitchToFolder, true);
                }
                catch
                {
                    // If the folder cannot be deleted, stitching is not attempted.
                    message = "Could not delete existing stitch output folder.";
                    return 1;
                }
            }

            ImageStitching stitch = new ImageStitching();

            // WriteToStdOut is passed to the stitcher as its progress callback, and the stitcher's
            // own error text is prefixed below.
            if (!stitch.Stitch(m_CameraFilesFolder,
                                   m_StitchOptions,
                                   WriteToStdOut,
                                   out message))
            {
                message = "Image stitching failure: " + message;
                return 1;
            }

            message = "Image stitching complete.";
            return 0;
        }
    }
}
