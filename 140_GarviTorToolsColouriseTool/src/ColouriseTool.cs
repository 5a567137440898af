/*
 * Colours a LAS or LAZ point cloud from synchronised camera images as a licensed console tool.
 * Main keeps the machine awake, runs RunCommandLine, and resets the console execution state in a
 * finally block. RunCommandLine prints version and licensing details, then calls ParseCommandLine
 * to fill the shared m_Settings object from the arguments, checks licensing, and passes those
 * settings to a ColouriseProcessor, exiting with either the elapsed time or an error.
 * ParseCommandLine has to run before ProcessData because it is the only place that copies argument
 * values into m_Settings; any option left out keeps the default already held by the settings
 * object. Several obsolete switches are still declared and validated, but their values are never
 * read.
 */
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.General;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Extensions;
using GarviTor.Tools.Colourise.Common;
using System;
using System.Reflection;

namespace GarviTor.Tools.Colourise.Tool
{
    /// <summary>
    /// Console front end built on LicensedConsole; it owns one settings object that is filled
    /// during parsing and then handed to the processor.
    /// </summary>
    public class ColouriseTool : LicensedConsole
    {
        #region Constant Options
        /// <summary>
        /// Short and long switch pairs are joined as "short|long" when each option is declared, so
        /// either form selects the same option.
        /// </summary>
        private const string s_PointCloudInShortSwitch = "-p";
        private const string s_PointCloudInLongSwitch = "--pointCloudIn";
        private const string s_PointCloudOutShortSwitch = "-o";
        private const string s_PointCloudOutLongSwitch = "--pointCloudOut";
        private const string s_VisionFileShortSwitch = "-v";
        private const string s_VisionFileLongSwitch = "--visionFile";
        private const string s_CameraCalibrationFilePathShortSwitch = "-c";
        private const string s_CameraCalibrationFilePathLongSwitch = "--cameraCalibrationFile";
        private const string s_MaskNameShortSwitch = "-m";
        private const string s_MaskNameLongSwitch = "--maskName";
        private const string s_MaxRangeShortSwitch = "-r";
        private const string s_MaxRangeLongSwitch = "--maxRange";
        private const string s_LowResolutionShortSwitch = "-w";
        private const string s_LowResolutionLongSwitch = "--lowResolution";
        /// <summary>
        /// Width resolution, max depth, depth, voxel size and cluster radius have only a long form
        /// and no short switch.
        /// </summary>
        private const string s_WidthResolutionLongSwitch = "--widthResolution";
        private const string s_MaxDepthLongSwitch = "--maxDepth";
        private const string s_DepthLongSwitch = "--depth";
        private const string s_StartFrameShortSwitch = "-s";
        private const string s_StartFrameLongSwitch = "--startFrame";
        private const string s_EndFrameShortSwitch = "-e";
        private const string s_EndFrameLongSwitch = "--endFrame";
        private const string s_SkipFrameRateShortSwitch = "-f";
        private const string s_SkipFrameRateLongSwitch = "--frameSkipRate";
        private const string s_RemoveUncolouredPointsShortSwitch = "-u";
        private const string s_RemoveUncolouredPointsLongSwitch = "--removeUncolouredPoints";
        private const string s_LineOfSightFilteringShortSwitch = "-l";
        private const string s_LineOfSightFilteringLongSwitch = "--disableLineOfSightFiltering";
        private const string s_TemporalFilteringShortSwitch = "-t";
        private const string s_TemporalFilteringLongSwitch = "--temporalFiltering";
        private const string s_HiddenPointOperatorShortSwitch = "-x";
        private const string s_HiddenPointOperatorLongSwitch = "--hiddenPointRemovalOperator";
        private const string s_ColourWeightingThresholdShortSwitch = "-a";
        private const string s_ColourWeightingThresholdLongSwitch = "--colourWeightingThreshold";
        private const string s_UseGaussianShortSwitch = "-g";
        private const string s_UseGaussianLongSwitch = "--useGuassian";
        private const string s_DebugModeShortSwitch = "-d";
        private const string s_DebugModeLongSwitch = "--debug";
        private const string s_VerbosityModeShortSwitch = "-b";
        private const string s_VerbosityModeLongSwitch = "--verbosity";
        private const string s_ParallelProcessingShortSwitch = "-j";
        private const string s_ParallelProcessingLongSwitch = "--parallel";
        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";
        private const string s_VoxelSize = "--voxelSize";
        private const string s_ClusterRadius = "--clusterRadius";
        /// <summary>
        /// Accepts any path ending in .las or .laz written either all lower case or all upper case;
        /// "cloud.LAZ" passes, but mixed case such as "cloud.Las" is rejected.
        /// </summary>
        private const string s_LasLazFileExtensionRegex = @".*\.(las|LAS|laz|LAZ)$";
        #endregion Constant Options

        /// <summary>
        /// Created with its defaults at construction, so the help text built in ParseCommandLine
        /// shows these defaults, and any option the user leaves out keeps them.
        /// </summary>
        private ColouriserProcessorSettings m_Settings = new ColouriserProcessorSettings();

        /// <summary>
        /// The tool information object is passed to the licensed console base, which supplies the
        /// licensing and output helpers used below.
        /// </summary>
        public ColouriseTool() : base(new ColouriseToolInfo())
        { }

        #region Main methods

        /// <summary>
        /// Processes the arguments and runs the tool.
        /// </summary>
        /// <param name="args">The arguments for the application.</param>
        private static void Main(string[] args)
        {
            var program = new ColouriseTool();
            try
            {
                // Keeps the system from sleeping during a long colourise run; the matching Reset
                // in the finally block undoes this when RunCommandLine returns or throws.
                ConsoleExecutionState.RemainActiveDuringSleep();
                program.RunCommandLine(args);
            }
            finally
            {
                ConsoleExecutionState.Reset();
            }
        }

        /// <summary>
        /// General execution tool, that parses command line args into a job and runs it.
        /// </summary>
        /// <param name="args"></param>
        private void RunCommandLine(string[] args)
        {
            // The release date is printed only when one is set; it is also the value later passed
            // to the licensing check.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater("Binary version: " + AppLicensingProperties.ReleaseDate);
            }
            // The licensing fingerprint is printed before parsing, so it still appears even when
            // the arguments are wrong.
            ProgressUpdater("Binary licensing fingerprint: " + GeneralLicensing.GetLicensingFingerprint());
            string version = ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());
            // An empty exit message is used here because a parse failure has already been
            // reported, either by the command line library or by the catch block in
            // ParseCommandLine.
            if (!ParseCommandLine(args, version))
            {
                ExitWithError("");
                return;
            }

            // The same variable carries the message from the licensing check and then from
            // processing.
            string errorMessage = string.Empty;
            if (!CheckLicensing(out errorMessage))
            {
                ExitWithError($"Cannot process due to licensing issue: {errorMessage}");
                return;
            }

            // Start time is taken after parsing and licensing, so the reported elapsed time covers
            // only the colourise work.
            DateTime start = DateTime.Now;
            WriteToStdOut("Starting colouriser...");
            if (!ProcessData(out errorMessage, version))
            {
                ExitWithError(errorMessage);
                return;
            }
            // FormatProcessingTime builds the elapsed-time text from the start time captured
            // above.
            Exit($"Colourise operation complete. {start.FormatProcessingTime("Elapsed time")}");
        }

        #endregion Main methods

        #region ICommandLine methods

        /// <summary>
        /// This method checks the user licensing prior to performing the tool functionality.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private bool CheckLicensing(out string errorMessage)
        {
            // Delegates to the base class check, passing the release date so licensing can be
            // checked against it.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        /// <summary>
        /// Process the point cloud vision and GTS data to produce a RGB optimised point cloud.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private bool ProcessData(out string errorMessage, string version)
        {
            // The version string comes from the assembly's informational version read in
            // RunCommandLine.
            ProgressUpdater($"Application version: {version}");

            // ProgressUpdater is passed as the processor's progress callback, so processor
            // messages go through the same output path as this tool's own messages.
            ColouriseProcessor processor = new ColouriseProcessor(m_Settings, ProgressUpdater);

            // Success and the error message both come straight from the processor; a false result
            // makes RunCommandLine exit with that message.
            return processor.Colourise(out errorMessage);
        }

        /// <summary>
        /// Parse command line.
        /// </summary>
        /// <param name="args">
        /// The command line arguments.
        /// </param>
        /// <param name="version">
        /// The application version.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ParseCommandLine(string[] args, string version)
        {
            // Each option is declared on this application object, and its returned handle is kept
            // so the value can be read after Execute.
            CommandLineApplication lcommandLineApplication = new CommandLineApplication();
            lcommandLineApplication.HelpOption();
            lcommandLineApplication.Name = "Colouriser.Tool";
            lcommandLineApplication.Description = $"Colouriser Processor Version: {version}{Environment.NewLine}Projects colour from sychronised images on to a provided point cloud.";

            // Validators run in order: the value must be present and non-empty, must match the
            // LAS/LAZ pattern, and must name an existing file.
            CommandOption inputPointCloudFile = lcommandLineApplication
                .Option($"{s_PointCloudInShortSwitch}|{s_PointCloudInLongSwitch} <PointCloudFileIn>", "The path of the point cloud file to colourise.", CommandOptionType.SingleValue)
                .IsRequired(allowEmptyStrings: false, errorMessage: "You must provide a path for the point cloud file.")
                .Accepts(x => x.RegularExpression(s_LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                .Accepts(x => x.ExistingFile("The point cloud input file does not exist"));

            // The output file only has to be a legal path with a LAS/LAZ extension; it does not
            // need to exist yet.
            CommandOption outputPointCloudFile = lcommandLineApplication
                .Option($"{s_PointCloudOutShortSwitch}|{s_PointCloudOutLongSwitch} <PointcloudFileOut>", "The path of the point cloud output file.", CommandOptionType.SingleValue)
                .IsRequired(allowEmptyStrings: false, errorMessage: "You must provide a path with filename for the colourised output point cloud file.")
                .Accepts(x => x.RegularExpression(s_LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                .Accepts(x => x.LegalFilePath());

            // The vision file must exist but has no extension check.
            CommandOption visionFile = lcommandLineApplication
                .Option($"{s_VisionFileShortSwitch}|{s_VisionFileLongSwitch} <VisionFileIn>", "The path of the gs-vision file.", CommandOptionType.SingleValue)
                .IsRequired(allowEmptyStrings: false, errorMessage: "You must provide a path for the gs-vision file.")
                .Accepts(x => x.ExistingFile("The gs-vision file does not exist"));

            // Optional; when it is given, the file must exist.
            CommandOption camCalibrationFile = lcommandLineApplication
                .Option($"{s_CameraCalibrationFilePathShortSwitch}|{s_CameraCalibrationFilePathLongSwitch} <CameraCalibrationFile>", "[Optional] The path of the camera calibration file.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile("The camera calibration file does not exist"));

            // No validation is applied, and nothing requires a calibration file to be given
            // alongside the mask name.
            CommandOption maskName = lcommandLineApplication
                .Option($"{s_MaskNameShortSwitch}|{s_MaskNameLongSwitch} <MaskName>", "[Optional] The name of the mask to be used from the camera calibration file.", CommandOptionType.SingleValue);

            // A lower bound of double.Epsilon rejects 0 and negative values but accepts any
            // positive range, however small.
            CommandOption<double> maxRange = lcommandLineApplication
                .Option<double>($"{s_MaxRangeShortSwitch}|{s_MaxRangeLongSwitch} <MaxRange>", $"[Optional] The maximum range from the current camera position for points to be included in colouring. The default value is {m_Settings.MaxRange}m", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "You must provide a max range greater than 0"));

            // Low resolution.
            lcommandLineApplication
                .Option<bool>($"{s_LowResolutionShortSwitch}|{s_LowResolutionLongSwitch} <LowResolution>", "[Obsolete] A lower resolution for distance based colourisation to increase speed.", CommandOptionType.NoValue);

            // One divisor feeds both the help text and the validator so they cannot disagree; with
            // 2, a width of 1920 passes, 1921 fails the divisibility check and 0 fails the range
            // check.
            int resolutionDivisor = 2;
            // The range check runs before the divisibility check, so zero and negative widths get
            // the "above 0" message.
            CommandOption<int> resolution = lcommandLineApplication
                .Option<int>($"{s_WidthResolutionLongSwitch} <Resolution>", $"[Optional] The width resolution for determining point visibility. Must be divisible by {resolutionDivisor}. Default: {m_Settings.WidthResolution}", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(1, int.MaxValue, "The resolution must be above 0"))
                .Accepts(x => x.Satisfies<IsDivisibleByAttribute>(errorMessage: $"The resolution must be divisible by {resolutionDivisor}", resolutionDivisor));

            // Same positive-only rule as max range; the help text shows the settings default in
            // metres.
            CommandOption<double> maxDepth = lcommandLineApplication
                .Option<double>($"{s_MaxDepthLongSwitch} <MaxDepth>", $"[Optional] The maximum depth of points to retrieve per cell from the closest point to the camera. The default value is {m_Settings.MaxDepth}m", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "You must provide a depth greater than 0"));

            // Independent of max depth; neither value is checked against the other here.
            CommandOption<double> depth = lcommandLineApplication
                .Option<double>($"{s_DepthLongSwitch} <Depth>", $"[Optional] The depth of points to retrieve per cell from the far end of the closest surface or from the closest point to the camera (if no surface detected). The default value is {m_Settings.Depth}m", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "You must provide a depth greater than 0"));

            // Positive-only, like the other distances, and copied to the settings only when given.
            CommandOption<double> clusterRadius = lcommandLineApplication
                .Option<double>($"{s_ClusterRadius} <Radius>", $"[Optional] The radius used to determine if points are in a cluster. The default value is {m_Settings.ClusterRadius}m", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "You must provide a cluster radius greater than 0"));

            // Voxel Size.
            lcommandLineApplication
                .Option<double>($"{s_VoxelSize} <VoxelSize>", "[Obsolete] The voxel size used for distance based colourisation.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "You must provide a voxel size greater than 0"));

            // Start Frame ID.
            lcommandLineApplication
                .Option<int>($"{s_StartFrameShortSwitch}|{s_StartFrameLongSwitch} <StartFrameID>", "[Obsolete] Specify the starting frame ID. The first frame is 0.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0, int.MaxValue, "Please enter a positive value"));

            // End Frame ID.
            lcommandLineApplication
                .Option<int>($"{s_EndFrameShortSwitch}|{s_EndFrameLongSwitch} <EndFrameID>", "[Obsolete] Specify the ending frame ID. The first frame is 0. A positive value is relative to the first frame. A negative value is relative to the last frame", CommandOptionType.SingleValue);

            // Skip Frame ID.
            lcommandLineApplication
                .Option<int>($"{s_SkipFrameRateShortSwitch}|{s_SkipFrameRateLongSwitch} <FrameRate>", "[Obsolete] Skip every X number of camera frames. The default value is \"0 frames skipped per frame\".", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0, int.MaxValue, "Please enter a positive value"));

            // A NoValue switch: its presence alone turns the behaviour on.
            CommandOption<bool> removeUncolouredPoints = lcommandLineApplication
                .Option<bool>($"{s_RemoveUncolouredPointsShortSwitch}|{s_RemoveUncolouredPointsLongSwitch}", "[Optional] Will remove uncoloured points.", CommandOptionType.NoValue);

            // Line of sight filtering.
            lcommandLineApplication
                .Option<bool>($"{s_LineOfSightFilteringShortSwitch}|{s_LineOfSightFilteringLongSwitch}", "[Obsolete] When colouring, will disable filtering the points not visible from the current frame's camera position.", CommandOptionType.NoValue);

            // Also a presence-only switch; without it, temporal filtering is set to false during
            // parsing.
            CommandOption<bool> temporalFiltering = lcommandLineApplication
                .Option<bool>($"{s_TemporalFilteringShortSwitch}|{s_TemporalFilteringLongSwitch}", "[Optional] Colour only the points captured around the time the current camera frame was captured.", CommandOptionType.NoValue);

            // The range from double.MinValue to -double.Epsilon accepts any strictly negative
            // number; 0 and positive values are rejected even though the value is never used.
            lcommandLineApplication
                .Option<double>($"{s_HiddenPointOperatorShortSwitch}|{s_HiddenPointOperatorLongSwitch} <HiddenPointRemovalOperator>", "[Obsolete] Determines the sensitivity of the line of sight filter. More points are classified as visible as this value approaches 0 but the RMSE increases.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.MinValue, -double.Epsilon, "The HPR is a value that must be below 0"));

            // Only positive thresholds are accepted; when the switch is absent, the settings keep
            // their default, which the help text calls no threshold.
            CommandOption<double> colourWeightingThreshold = lcommandLineApplication
                .Option<double>($"{s_ColourWeightingThresholdShortSwitch}|{s_ColourWeightingThresholdLongSwitch} <ColourWeightingThreshold>", "[Optional] Sets the threshold value at which a point is considered sufficiently coloured. Default: No threshold set", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "The ColourWeightingThreshold is a value that must be greater than 0"));

            // Presence of the switch changes the averaging method; the long switch keeps its own
            // spelling, so it must be typed exactly as declared.
            CommandOption<bool> useGaussian = lcommandLineApplication
                        .Option<bool>($"{s_UseGaussianShortSwitch}|{s_UseGaussianLongSwitch}", "[Experimental] Will use a cumulative guassian averaging methodology for calculating RGB which should be more robust to outlier rgb values.", CommandOptionType.NoValue);

            // Number of images to process in parallel.
            CommandOption<int> parallelProcessing = lcommandLineApplication
               .Option<int>($"{s_ParallelProcessingShortSwitch}|{s_ParallelProcessingLongSwitch} <NumParallel>", $"[Optional] The number of images to process in parallel. Default: {m_Settings.ParallelProcessing}", CommandOptionType.SingleValue)
               .Accepts(x => x.Range(1, int.MaxValue, "The number of frames to process in parallel must be above 0"));

            // Verbosity and debug mode are presence-only switches, copied into the settings as
            // true or false.
            CommandOption<bool> verbosity = lcommandLineApplication
                .Option<bool>($"{s_VerbosityModeShortSwitch}|{s_VerbosityModeLongSwitch}", "[Optional] Output increased verbosity.", CommandOptionType.NoValue);

            CommandOption<bool> debugMode = lcommandLineApplication
                .Option<bool>($"{s_DebugModeShortSwitch}|{s_DebugModeLongSwitch}", "[Optional] Will output debug point clouds for every frame into the output folder.", CommandOptionType.NoValue);

            // The directory must exist for parsing to succeed, although the value is discarded.
            lcommandLineApplication
                .Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>", "[Obsolete] The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // Set only inside the OnExecute callback, which the library calls after every
            // validator has passed.
            bool gotValues = false;
            lcommandLineApplication.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });
            try
            {
                // Execute returns a non-zero code when validation fails, for example a missing
                // required file or an out-of-range number.
                if (lcommandLineApplication.Execute(args) != 0) { return false; }
                // When only the help option is given, Execute returns 0 without calling OnExecute,
                // so this flag stays false and the tool exits without processing.
                if (!gotValues) { return false; }

                // These three options are required and already validated, so their values are
                // present at this point.
                m_Settings.PointcloudFileInPath = inputPointCloudFile.Value();
                m_Settings.PointcloudFileOutPath = outputPointCloudFile.Value();
                m_Settings.VisionFileInPath = visionFile.Value();

                // Optional values overwrite the settings only when supplied, which keeps the
                // defaults shown in the help text.
                if (camCalibrationFile.HasValue()) { m_Settings.CameraCalibrationFilePath = camCalibrationFile.Value(); }
                if (maskName.HasValue()) { m_Settings.MaskName = maskName.Value(); }
                if (maxRange.HasValue()) { m_Settings.MaxRange = maxRange.ParsedValue; }
                if (resolution.HasValue()) { m_Settings.WidthResolution = resolution.ParsedValue; }
                if (maxDepth.HasValue()) { m_Settings.MaxDepth = maxDepth.ParsedValue; }
                if (depth.HasValue()) { m_Settings.Depth = depth.ParsedValue; }
                if (clusterRadius.HasValue()) { m_Settings.ClusterRadius = clusterRadius.ParsedValue; }

                // Presence flags are assigned unconditionally, so leaving a switch out explicitly
                // sets false rather than keeping the settings default.
                m_Settings.RemoveUncolouredPoints = removeUncolouredPoints.HasValue();
                m_Settings.TemporalFiltering = temporalFiltering.HasValue();
                if (colourWeightingThreshold.HasValue()) { m_Settings.ColourWeightingThreshold = colourWeightingThreshold.ParsedValue; }

                // When the switch is absent, the default parallel count shown in the help text
                // stays in effect.
                if (parallelProcessing.HasValue())
                {
                    m_Settings.ParallelProcessing = parallelProcessing.ParsedValue;
                }

                // Unlike the other flags, this one is set only when present, so the settings'
                // default averaging method remains when the switch is absent.
                if (useGaussian.HasValue()) { m_Settings.AveragingMethod = Colourisation.ColourAccumulators.ColourAveragingMethod.CumulativeGaussianAveraging; }

                m_Settings.Verbosity = verbosity.HasValue();
                m_Settings.DebugMode = debugMode.HasValue();

            }
            catch (Exception e)
            {
                // Any exception raised during parsing or while reading parsed values is reported
                // here, and parsing is treated as failed.
                WriteToStdErr($"Command Line argument error: {e.Message}");
                return false;
            }
            // Reached only after OnExecute has run and every given value has been copied into
            // m_Settings.
            return true;
        }

        #endregion ICommandLine methods
    }
}
