/*
 * Runs a command-line tool that takes a trajectory file and a LAS/LAZ point cloud and hands them
 * to FloorExporter, which writes floor outputs into a chosen folder. Main runs three stages in a
 * fixed order. ParseCommandLine fills the path fields, m_Options and the two nullable voxel
 * settings. CheckLicensing must then succeed. Only then does ProcessData build the exporter from
 * those fields. A failing stage ends the process through the inherited exit helpers, so a later
 * stage never runs on state from a failed parse.
 */
using System;
using System.Reflection;

using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

using GarviTor.Tools.FloorFinder.Common;

using McMaster.Extensions.CommandLineUtils;

using GarviTor.General.ConsoleApplications;
using GarviTor.General.Extensions;

namespace GarviTor.Tools.ExportFloor.Tool
{
    /// <summary>
    /// Derives from LicensedConsole, which takes the tool info in its constructor; the licensing
    /// check, stdout/stderr writers, progress output and exit methods called here come from that
    /// base.
    /// </summary>
    public class ExportFloorTool : LicensedConsole
    {
        // Command line switch constants
        private const string s_ZebTrajectoryFileShortSwitch = "-j";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_PointCloudFileShortSwitch = "-c";
        private const string s_PointCloudFileLongSwitch = "--pointcloudIn";

        private const string s_OutputFolderShortSwitch = "-o";
        private const string s_OutputFolderFileLongSwitch = "--outputDir";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        private const string s_DecimationRateShortSwitch = "-d";
        private const string s_DecimationRateLongSwitch = "--decimationRate";

        private const string s_OutputFileFormatShortSwitch = "-f";
        private const string s_OutputFileFormatLongSwitch = "--format";

        private const string s_OutputFilePrefixShortSwitch = "-p";
        private const string s_OutputFilePrefixLongSwitch = "--prefix";

        private const string s_SliceThicknessShortSwitch = "-k";
        private const string s_SliceThicknessLongSwitch = "--sliceThickness";

        private const string s_SliceCentreOffsetShortSwitch = "-z";
        private const string s_SliceCentreOffsetLongSwitch = "--sliceCentreOffset";

        private const string s_OffsetByFloor0ShortSwitch = "-i";
        private const string s_OffsetByFloor0LongSwitch = "--setGround0";

        /// <summary>
        /// The long form is also embedded in the help text of the slice centre offset option, so
        /// renaming it changes that text as well.
        /// </summary>
        private const string s_SliceFromFloorSurfaceShortSwitch = "-y";
        private const string s_SliceFromFloorSurfaceLongSwitch = "--sliceOffsetFromFloor";

        private const string s_RasterResolutionShortSwitch = "-r";
        private const string s_RasterResolutionLongSwitch = "--rasterResolution";

        private const string s_RasterScaleShortSwitch = "-u";
        private const string s_RasterScaleLongSwitch = "--rasterScale";

        private const string s_ReduceNoiseShortSwitch = "-q";
        private const string s_ReduceNoiseLongSwitch = "--reduceNoise";

        private const string s_MakeSquareShortSwitch = "-s";
        private const string s_MakeSquareLongSwitch = "--makeSquare";

        private const string s_AddScalebarShortSwitch = "-b";
        private const string s_AddScalebarLongSwitch = "--addScalebar";

        private const string s_PngNotTransparentShortSwitch = "-t";
        private const string s_PngNotTransparentLongSwitch = "--pngNotTransparent";

        private const string s_PngColourShortSwitch = "-l";
        private const string s_PngColourLongSwitch = "--pngColour";

        private const string s_SingleFloorShortSwitch = "-g";
        private const string s_SingleFloorLongSwitch = "--singleFloor";

        private const string s_FloorPlannerDotComShortSwitch = "-m";
        private const string s_FloorPlannerDotComLongSwitch = "--floorplanner";

        private const string s_TrajectorySubsamplingShortSwitch = "-w";
        private const string s_TrajectorySubsamplingLongSwitch = "--trajectorySubsampling";

        private const string s_NeighboursInNormalCalcsShortSwitch = "-e";
        private const string s_NeighboursInNormalCalcsLongSwitch = "--normalNeighbours";

        private const string s_CubeSizeShortSwitch = "-v";
        private const string s_CubeSizeLongSwitch = "--cubeSize";

        private const string s_PopulatedThresholdShortSwitch = "-a";
        private const string s_PopulatedThresholdLongSwitch = "--populatedThreshold";

        // Validation regex constants
        private const string s_TxtFileExtensionRegex = @".*\.(txt|TXT)$";
        /// <summary>
        /// Upper and lower case spellings are listed because the pattern match is case sensitive,
        /// so a mixed-case extension such as .Laz fails validation; this pattern checks the point
        /// cloud path.
        /// </summary>
        private const string s_LasLazFileExtensionRegex = @".*\.(las|LAS|laz|LAZ)$";
        private const string s_JsonFileExtensionRegex = @".*\.(json|JSON)$";

        /// <summary>
        /// Path strings copied from the options after validation: the two input files were checked
        /// to exist, but the output folder was checked only for being a legal path.
        /// </summary>
        private string m_ZebTrajectoryFileIn;
        private string m_PointCloudFileIn;
        private string m_OutputFolderIn;
        private string m_TrustedStorageFolder;

        /// <summary>
        /// Created with its defaults when the tool is constructed, so the help texts built in
        /// ParseCommandLine show those defaults; parsing then overwrites a value switch's field
        /// only when that switch is given.
        /// </summary>
        private FloorExporter.FloorExporterOptions m_Options = new FloorExporter.FloorExporterOptions();

        /// <summary>
        /// Kept outside m_Options and passed to FloorExporter separately, with null meaning the
        /// switch was not given.
        /// </summary>
        private double? m_CubeSize;
        private uint? m_PopulatedThreshold;

        /// <summary>
        /// Hands a new ExportFloorToolInfo to the base class; nothing else is set up before Main
        /// calls ParseCommandLine.
        /// </summary>
        public ExportFloorTool() : base(new ExportFloorToolInfo()) { }

        /// <summary>
        /// Parse failure and licensing failure both end through ExitWithError, while a nonzero
        /// status from ProcessData is passed on unchanged, with its message, through
        /// ExitWithSpecificError; only a zero status reaches the normal Exit.
        /// </summary>
        private static void Main(string[] args)
        {
            var exportFloorTool = new ExportFloorTool();

            // Parse the command line
            if (!exportFloorTool.ParseCommandLine(args))
            {
                // A help request also arrives here, because ParseCommandLine returns false when
                // only help was shown; any parse messages were written during parsing.
                exportFloorTool.ExitWithError("");
                return;
            }

            // Check the licensing
            string errorMessage = "";
            // Licensing is checked only after parsing succeeds, so help requests and bad arguments
            // never reach the licence check.
            if (!exportFloorTool.CheckLicensing(out errorMessage))
            {
                exportFloorTool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                exportFloorTool.ExitWithError("");
                return;
            }

            exportFloorTool.WriteToStdOut("Starting floor processing...");
            // errorMessage is reused as the out slot for the processing error, replacing whatever
            // the licence check left in it.
            int exportStatus = exportFloorTool.ProcessData(out errorMessage);
            if (exportStatus != 0)
            {
                exportFloorTool.ExitWithSpecificError(exportStatus, errorMessage);
                return;
            }

            // Clean exit
            exportFloorTool.Exit("Floor processing operation complete.");
        }

        /// <summary>
        /// Returns true only when the OnExecute callback ran and every value was copied across
        /// without throwing; help output, validation failures and exceptions all return false.
        /// </summary>
        private bool ParseCommandLine(string[] args)
        {
            // The version line prints only when a release date is set, whereas the fingerprint
            // line below always prints.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: { AppLicensingProperties.ReleaseDate }");
            }

            ProgressUpdater($"Binary licensing fingerprint: { GeneralLicensing.GetLicensingFingerprint() }");

            // Get command line
            var app = new CommandLineApplication
            {
                Name = Assembly.GetExecutingAssembly().GetName().Name,
                Description = $"Export Floor Tool Version: { ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly()) }"
            };

            // Adds the standard help switches; when one is given, CommandLineUtils prints help and
            // does not invoke the OnExecute callback.
            app.HelpOption();

            // IsRequired makes the switch mandatory and rejects an empty string, reporting the
            // given message otherwise; both Accepts rules must pass, so the name must match the
            // trajectory extension pattern and the file must already exist.
            var zebTrajectoryFile = app.Option($"{ s_ZebTrajectoryFileShortSwitch }|{ s_ZebTrajectoryFileLongSwitch } <ZEBTrajFileIn>",
                                               "The ZEB trajectory file.",
                                               CommandOptionType.SingleValue)
                                          .IsRequired(false, "You must provide a ZEB trajectory file path.")
                                          .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                                          .Accepts(x => x.ExistingFile());

            var pointCloudFile = app.Option($"{ s_PointCloudFileShortSwitch }|{ s_PointCloudFileLongSwitch } <PointCloudFileIn>",
                                            "The scan point cloud file to process.",
                                            CommandOptionType.SingleValue)
                                        .IsRequired(false, "You must provide a scan point cloud file path.")
                                        .Accepts(x => x.RegularExpression(s_LasLazFileExtensionRegex))
                                        .Accepts(x => x.ExistingFile());

            // Only the path syntax is validated here; the folder is not required to exist.
            var zebOutputFolderOption = app.Option($"{ s_OutputFolderShortSwitch }|{ s_OutputFolderFileLongSwitch } <OutputFolder>",
                                                   "The folder to write the output files to.",
                                                   CommandOptionType.SingleValue)
                                            .IsRequired(false, "You must provide an output folder.")
                                            .Accepts(x => x.LegalFilePath());

            var trustedStorageLocation = app.Option($"{ s_TrustedStorageShortSwitch }|{ s_TrustedStorageLongSwitch } <TrustedStorageLocation>",
                                                    "The location of the licensing trusted storage.",
                                                    CommandOptionType.SingleValue)
                                            .Accepts(x => x.ExistingDirectory());

            // The range is inclusive, so 1 keeps every point and 10 keeps one point in ten;
            // because the lowest accepted value is 1, the later cast to uint cannot wrap a
            // negative number.
            var decimationRateOption = app.Option<int>($"{ s_DecimationRateShortSwitch }|{ s_DecimationRateLongSwitch } <DecimationRate>",
                                                       "Every Nth point of the cloud will be used for orientation calculations. Default is no decimation.",
                                                       CommandOptionType.SingleValue)
                                                         .Accepts(x => x.Range(1, 100));

            // MultipleValue means each use of the switch adds one entry, so "-f png -f laz" yields
            // two values, each checked against the pattern from OutputFormatOptions.
            var outputFormatOption = app.Option($"{ s_OutputFileFormatShortSwitch }|{ s_OutputFileFormatLongSwitch } <OutputFileFormats>",
                                                $"The output file format ({ FloorExporter.OutputFormatOptions.OptionsText() }). Define multiple times for multiple options.",
                                                CommandOptionType.MultipleValue)
                                            .Accepts(x => x.RegularExpression(FloorExporter.OutputFormatOptions.OptionsRegex()));

            var outputPrefixOption = app.Option($"{ s_OutputFilePrefixShortSwitch }|{ s_OutputFilePrefixLongSwitch } <OutputFilePrefix>",
                                                "The prefix for the output file.",
                                                CommandOptionType.SingleValue);

            // The default shown in the help is read from m_Options now, before any argument is
            // applied; accepted thickness runs from 0.01 to 50 m inclusive.
            var sliceThicknessOption = app.Option<double>($"{ s_SliceThicknessShortSwitch }|{ s_SliceThicknessLongSwitch } <{ nameof(FloorExporter.FloorExporterOptions.SliceThickness) }>",
                                                          $"The vertical thickness (m) of the slice. Default is { m_Options.SliceThickness }.",
                                                           CommandOptionType.SingleValue)
                                                             .Accepts(x=> x.Range(0.01, 50));

            // Accepts -50 to 50 m; a value of -0.5 puts the slice centre half a metre below the
            // reference height.
            var sliceCentreOffsetOption = app.Option<double>($"{ s_SliceCentreOffsetShortSwitch }|{ s_SliceCentreOffsetLongSwitch } <{ nameof(FloorExporter.FloorExporterOptions.SliceCentreOffset) }>",
                                                             $"The offset height (m) from the scanner (or floor surface if { s_SliceFromFloorSurfaceLongSwitch } defined) to the centre of the slice. Positive is above and negative below. Default is { m_Options.SliceCentreOffset }.",
                                                              CommandOptionType.SingleValue)
                                                                .Accepts(x => x.Range(-50, 50));

            // A NoValue switch carries no argument, so only its presence is recorded.
            var sliceFromFloorSurfaceOption = app.Option<bool>($"{ s_SliceFromFloorSurfaceShortSwitch }|{ s_SliceFromFloorSurfaceLongSwitch }",
                                                               $"Slice offset height is from floor surface (not scanner height). Default is { m_Options.SliceOffsetHeightFromFloor }.",
                                                               CommandOptionType.NoValue);

            var offsetHeightByGroundFloorOption = app.Option<bool>($"{ s_OffsetByFloor0ShortSwitch }|{ s_OffsetByFloor0LongSwitch }",
                                                                   $"Make all heights relative to the ground floor. Default is { m_Options.OffsetHeightByGroundFloor }.",
                                                                   CommandOptionType.NoValue);

            var rasterResolutionMetresOption = app.Option<double>($"{ s_RasterResolutionShortSwitch }|{ s_RasterResolutionLongSwitch } <RasterResolution>",
                                                                  $"The cell size (m) for the raster image. Default is { m_Options.RasterResolutionMetres }.",
                                                                   CommandOptionType.SingleValue);

            // The text is only checked against the enum's pattern here and is turned into a scale
            // later by SetRasterScale.
            var rasterScaleOption = app.Option($"{ s_RasterScaleShortSwitch }|{ s_RasterScaleLongSwitch } <RasterScale>",
                                               $"The scale of the output raster image ({ FloorExporter.RasterScaleOptions.OptionsText() }). Default is { EnumerationExtensions.Description(m_Options.RasterScale) }.",
                                               CommandOptionType.SingleValue)
                                          .Accepts(x => x.RegularExpression(FloorExporter.RasterScaleOptions.OptionsRegex()));

            var reduceNoise = app.Option<bool>($"{ s_ReduceNoiseShortSwitch }|{ s_ReduceNoiseLongSwitch }",
                                               $"Discards points with too few neighbours and reduce duplicates. Default is { m_Options.ReduceNoise }.",
                                               CommandOptionType.NoValue);

            var makeSquareOption = app.Option<bool>($"{ s_MakeSquareShortSwitch }|{ s_MakeSquareLongSwitch }",
                                                    $"Attempt to align cloud major axis to raster horizontal axis. Default is { m_Options.MakeSquare }.",
                                                    CommandOptionType.NoValue);

            var addScalebarOption = app.Option<bool>($"{ s_AddScalebarShortSwitch }|{ s_AddScalebarLongSwitch }",
                                                     $"Add a scale bar to the raster image. Does nothing for laz format. Default is { m_Options.AddScaleBar }.",
                                                     CommandOptionType.NoValue);

            var pngNotTransparentOption = app.Option<bool>($"{ s_PngNotTransparentShortSwitch }|{ s_PngNotTransparentLongSwitch }",
                                                           $"For PNG format only. Set background to NOT be transparent. Default is to be transparent.",
                                                           CommandOptionType.NoValue);

            // Validated against the colour pattern here and converted by SetPngColour after
            // parsing.
            var pngColourOptions = app.Option($"{ s_PngColourShortSwitch }|{ s_PngColourLongSwitch } <PNGColour>",
                                              $"The scale of the output raster image ({ FloorExporter.PngColourOptions.OptionsText() }). Default is { m_Options.PngColour.Description() }.",
                                              CommandOptionType.SingleValue)
                                         .Accepts(x => x.RegularExpression(FloorExporter.PngColourOptions.OptionsRegex()));

            var singleFloorOption = app.Option<bool>($"{ s_SingleFloorShortSwitch }|{ s_SingleFloorLongSwitch }",
                                                     $"Assume a single floor to reduce processing. Default is { m_Options.SingleFloor }.",
                                                     CommandOptionType.NoValue);

            // Only its presence matters; its settings are applied after all the individual
            // switches are copied.
            var floorPlannerDotComOption = app.Option<bool>($"{ s_FloorPlannerDotComShortSwitch }|{ s_FloorPlannerDotComLongSwitch }",
                                                            "Sets the options to generate raster output compatible with floorplanner.com.",
                                                            CommandOptionType.NoValue);

            // Without a range check, any value that parses as uint is accepted, including 0.
            var trajectorySubsamplingOption = app.Option<uint>($"{ s_TrajectorySubsamplingShortSwitch }|{ s_TrajectorySubsamplingLongSwitch } <TrajectorySubsampling>",
                                                               "The subsampling rate to apply to the trajectory data when aligning normals (reduces processing time). Default 30.",
                                                               CommandOptionType.SingleValue);

            var neighboursInNormalCalcOption = app.Option<uint>($"{ s_NeighboursInNormalCalcsShortSwitch }|{ s_NeighboursInNormalCalcsLongSwitch } <{ nameof(FloorExporter.FloorExporterOptions.NormalNeighbours) }>",
                                                               "The number of neighbouring points to include in the surface normal calculation. Default 100.",
                                                               CommandOptionType.SingleValue);

            // Parsed as a double and kept nullable in m_CubeSize instead of going into m_Options.
            var cubeSizeOption = app.Option<double>($"{ s_CubeSizeShortSwitch }|{ s_CubeSizeLongSwitch } <CubeSize>",
                                                    "The size of the sides of the voxel in metres. Default 0.15m.",
                                                    CommandOptionType.SingleValue);

            var populatedThresholdOption = app.Option<uint>($"{ s_PopulatedThresholdShortSwitch }|{ s_PopulatedThresholdLongSwitch } <PopulatedThreshold>",
                                                            "The minimum number of points for a voxel to be classified as populated. Default 20.",
                                                             CommandOptionType.SingleValue);

            // See if they just asked for the help
            var gotValues = false;

            // gotValues tells a real run apart from a help-only run, because Execute returns 0 in
            // both cases.
            app.OnExecute(() =>
            {
                // Don't set the output folder option as we need to first check the directory exists
                gotValues = true;

                // Returning 0 makes Execute report success; values are copied out after Execute
                // returns, not inside this callback.
                return 0;
            });

            // Parse it
            try
            {
                // Execute validates before running the callback; a failed Accepts or IsRequired
                // rule makes it return nonzero without invoking OnExecute.
                if ((app.Execute(args) != 0) ||
                    !gotValues)
                {
                    return false;
                }

                m_ZebTrajectoryFileIn = zebTrajectoryFile.Value();

                m_PointCloudFileIn = pointCloudFile.Value();

                m_OutputFolderIn = zebOutputFolderOption.Value();

                m_TrustedStorageFolder = trustedStorageLocation.Value();

                if (decimationRateOption.HasValue())
                {
                    // ParsedValue is an int limited to 1..100 by the validator, so the cast keeps
                    // the same number.
                    m_Options.DecimationRate = (uint)decimationRateOption.ParsedValue;
                }

                // The values are copied into a new list before SetOutputFormats receives them;
                // with no -f switch the default formats in m_Options stay.
                if (outputFormatOption.Values.Count > 0)
                {
                    m_Options.SetOutputFormats(new System.Collections.Generic.List<string>(outputFormatOption.Values));
                }

                if (outputPrefixOption.HasValue())
                {
                    m_Options.OutputFilePrefix = outputPrefixOption.Value();
                }

                if (sliceThicknessOption.HasValue())
                {
                    m_Options.SliceThickness = sliceThicknessOption.ParsedValue;
                }

                if (sliceCentreOffsetOption.HasValue())
                {
                    m_Options.SliceCentreOffset = sliceCentreOffsetOption.ParsedValue;
                }

                // Each flag is assigned whether or not its switch appears, so presence alone
                // decides the value, whatever m_Options held before parsing.
                m_Options.SliceOffsetHeightFromFloor = sliceFromFloorSurfaceOption.HasValue();

                m_Options.OffsetHeightByGroundFloor = offsetHeightByGroundFloorOption.HasValue();

                if (rasterResolutionMetresOption.HasValue())
                {
                    m_Options.RasterResolutionMetres = rasterResolutionMetresOption.ParsedValue;
                }

                if (rasterScaleOption.HasValue())
                {
                    // SetRasterScale receives the raw text that matched the pattern, not an enum
                    // value.
                    m_Options.SetRasterScale(rasterScaleOption.Value());
                }

                m_Options.ReduceNoise =  reduceNoise.HasValue();

                m_Options.MakeSquare = makeSquareOption.HasValue();

                m_Options.AddScaleBar = addScalebarOption.HasValue();

                // Present means a non-transparent PNG background; absent leaves the background
                // transparent.
                m_Options.PngNotTransparent = pngNotTransparentOption.HasValue();

                if (pngColourOptions.HasValue())
                {
                    m_Options.SetPngColour(pngColourOptions.Value());
                }

                m_Options.SingleFloor = singleFloorOption.HasValue();

                if (trajectorySubsamplingOption.HasValue())
                {
                    m_Options.TrajectorySubsampleRate = trajectorySubsamplingOption.ParsedValue;
                }

                if (neighboursInNormalCalcOption.HasValue())
                {
                    m_Options.NormalNeighbours = neighboursInNormalCalcOption.ParsedValue;
                }

                // Runs after every individual setting above, so any field SetFloorPlannerOptions
                // sets replaces the value from the matching switch.
                if (floorPlannerDotComOption.HasValue())
                {
                    m_Options.SetFloorPlannerOptions();
                }

                // When the switch is absent, null goes to the exporter; for example "-v 0.2"
                // stores 0.2 here.
                m_CubeSize = cubeSizeOption.HasValue() ? cubeSizeOption.ParsedValue : default(double?);

                m_PopulatedThreshold = populatedThresholdOption.HasValue() ? populatedThresholdOption.ParsedValue : default(uint?);

                // Reached only after every field has been copied without throwing.
                return true; // Clean exit
            }
            catch (Exception e)
            {
                // Catches exceptions from reading the parsed options or from the setters on
                // m_Options; the message goes to stderr and the method then returns false.
                WriteToStdErr("Command Line argument error: " + e.Message);
            }

            return false;
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Passes the release date to the base class check, which fills errorMessage that Main
            // prints on failure.
            return CheckLicensing(AppLicensingProperties.ReleaseDate,
                                  out errorMessage);
        }

        private int ProcessData(out string errorMessage)
        {
            // The exporter receives the fields set during parsing plus this tool's stdout and
            // stderr writers as callbacks, so its progress and error text appears through the same
            // console output.
            var floorExporter = new FloorExporter(m_ZebTrajectoryFileIn,
                                                  m_PointCloudFileIn,
                                                  m_OutputFolderIn,
                                                  m_Options,
                                                  m_CubeSize,
                                                  m_PopulatedThreshold,
                                                  WriteToStdOut,
                                                  WriteToStdErr);

            // The returned status decides Main's exit path: zero leads to a normal exit, and any
            // other value is passed on with errorMessage.
            return floorExporter.ExtractFloors(out errorMessage);
        }
    }
}
