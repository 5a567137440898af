/*
 * Command-line entry point that turns parsed switches into settings objects, checks the licence,
 * and then passes everything to ImageProcessor. Main runs three steps in a fixed order:
 * ParseCommandLine fills the fields, CheckLicensing gates the run, and ProcessData builds the
 * processor from those fields. Main stops and calls ExitWithError at the first step that returns
 * false. The trajectory path and any scanner type given are written into both the pose-creator
 * settings and the filtering settings, so the two stay in step.
 */
using System;

using System.Reflection;

using McMaster.Extensions.CommandLineUtils;

using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.General.FileHandling;
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

using GarviTor.PoseFileProcessing;

using GarviTor.Types;
using GarviTor.General.Enumerations;

using InstaProcessor.Common;


namespace InstaProcessor.Tool
{
    public class InstaProcessorTool : LicensedConsole
    {
        #region Properties

        // Insta files
        private string m_CameraDataFolderPathIn;
        /// <summary>
        /// Path of the .garvitor input file; it stays null when the switch is absent because
        /// Value() returns null for an unset option.
        /// </summary>
        private string m_DotGarvitorFileIn;
        /// <summary>
        /// Stays at the default 0 unless the offset switch is given. When it is given, the parser
        /// has already limited it to the range -10 to 10. ProcessData passes it to ImageProcessor
        /// unchanged.
        /// </summary>
        private double m_AdditionalTimeOffset;

        /// <summary>
        /// Output path for image times; null when the switch is absent.
        /// </summary>
        private string m_ImageTimesFileOut;
        /// <summary>
        /// Input path for image times; null when the switch is absent. The parser checks that the
        /// file exists when the switch is given.
        /// </summary>
        private string m_ImageTimesFileIn;

        // Processor settings
        private ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings = new ImagePoseFileCreatorSettings();
        /// <summary>
        /// Registers its own switches at option setup and reads them back after Execute, besides
        /// receiving the trajectory path, scanner type and UseAllImages flag from ParseCommandLine.
        /// </summary>
        private ImageDistanceFilteringSettings m_ImageFilteringSettings = new ImageDistanceFilteringSettings();

        /// <summary>
        /// Only OutputFisheyeImages is set here, from the --outputFisheyes switch.
        /// </summary>
        private InstaProcessorSettings m_InstaProcessorSettings = new InstaProcessorSettings();

        #endregion Properties

      
        #region Constructor

        /// <summary>
        /// Hands the tool description object to the LicensedConsole base, which supplies
        /// ProgressUpdater, WriteToStdErr, ExitWithError and m_Logger used below.
        /// </summary>
        public InstaProcessorTool()
            :
            base(new InstaProcessorToolInfo())
        { }

        #endregion Constructor


        #region Switches

        /// <summary>
        /// Each short/long pair is joined as "short|long &lt;ValueName&gt;" when the matching
        /// option is created. Short names such as "-to", "-ti", "-or" and "-tr" are several
        /// characters long, which the option template accepts as given.
        /// </summary>
        const string s_DotGarvitorFileInShortSwitch = "-g";
        const string s_DotGarvitorFileInLongSwitch = "--dotGarvitorIn";

        // Mandatories
        const string s_CameraDataFolderPathInShortSwitch = "-d";
        const string s_CameraDataFolderPathInLongSwitch = "--cameraDataFolderIn";

        const string s_ScannerTrajectoryFilePathInShortSwitch = "-j";
        const string s_ScannerTrajectoryFilePathInLongSwitch = "--scannerTrajectoryFileIn";

        const string s_GSVisionFilePathOutShortSwitch = "-v";
        const string s_GSVisionFilePathOutLongSwitch = "--gsvisionFileOut";

        const string s_ImageTimesFileOutShortSwitch = "-to";
        const string s_ImageTimesFileOutLongSwitch = "--imageTimesFileOut";

        // Options
        const string s_TimeOffsetShortSwitch = "-o";
        const string s_TimeOffsetLongSwitch = "--timeOffset";

        const string s_ScannerTypeShortSwitch = "-s";
        const string s_ScannerTypeLongSwitch = "--scannerType";

        const string s_DatasetNameShortSwitch = "-k";
        const string s_DatasetNameLongSwitch = "--datasetName";

        const string s_ImageTimesFileInShortSwitch = "-ti";
        const string s_ImageTimesFileInLongSwitch = "--imageTimesFileIn";

        const string s_CameraCalFilePathInShortSwitch = "-c";
        const string s_CameraCalFilePathInLongSwitch = "--cameraCalibrationFileIn";

        const string s_OrbitFileOutShortSwitch = "-or";
        const string s_OrbitFileOutLongSwitch = "--orbitFileOut";

        const string s_TerraFileOutShortSwitch = "-tr";
        const string s_TerraFileOutLongSwitch = "--terraFileOut";


        const string s_AllImagesRetainedShortSwitch = "-a";
        const string s_AllImagesRetainedLongSwitch = "--all";

        /// <summary>
        /// Has a long form only, so the option template for it has no "|" part.
        /// </summary>
        const string s_OutputFisheyesLongSwitch = "--outputFisheyes";
        #endregion Switches


        #region Application control

        static void Main(string[] args)
        {
            var tool = new InstaProcessorTool();

            // Parsing runs before licensing, so help output and switch errors appear even on a
            // machine without a valid licence.
            if ( ! tool.ParseCommandLine(args) )
            {
                tool.ExitWithError(""); // No message needed, it is already via errorlogging from ParseCommandLine
                return;
            }

            // Reached only after a successful parse; the licensing error text goes to stderr
            // because ExitWithError is given an empty message.
            if ( ! tool.CheckLicensing(out var licError) )
            {
                tool.WriteToStdErr($@"Cannot process due to licensing issue: {licError}");
                tool.ExitWithError("");

                return;
            }


            // Runs only when both parsing and licensing passed; the processor's error message
            // becomes the exit message.
            if ( ! tool.ProcessData(out var error) )
            {
                tool.ExitWithError(error);

                return;
            }
        }

        #region Licensing

        /// <summary>
        /// Supplies the binary's release date to the base licence check, which fills errorMessage
        /// on failure.
        /// </summary>
        private bool CheckLicensing(out string errorMessage) => base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);

        #endregion Licensing
        

        #region Setup

        /// <summary>
        /// Builds a CommandLineApplication, registers every option with its validators, executes it
        /// on args, and copies the parsed values into the fields and settings objects. Returns
        /// false when validation fails, when the handler never ran (for example after help is
        /// shown), or when parsing throws.
        /// </summary>
        private bool ParseCommandLine(string[] args)
        {
            var releaseDate = AppLicensingProperties.ReleaseDate;

            // The version line is printed only when a release date string is present.
            if ( ! string.IsNullOrEmpty(releaseDate) )
            {
                ProgressUpdater($@"Binary version: {releaseDate}");
            }

            // The fingerprint is printed on every run, before any switch is parsed.
            var fingerprint = GeneralLicensing.GetLicensingFingerprint();
            ProgressUpdater($@"Binary licensing fingerprint: {fingerprint}");

            // The assembly name becomes the command name in the help text, and the informational
            // version appears in the description.
            var toolName = Assembly.GetExecutingAssembly().GetName();
            var toolVersion = ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            var commandLineApplication = new CommandLineApplication();

            // Adds the standard help switches; asking for help prints usage without running the
            // OnExecute handler.
            commandLineApplication.HelpOption();


            commandLineApplication.Name = toolName.Name;
            commandLineApplication.Description = $@"Insta Image Processor Version: {toolVersion}";


            // Mandatories

            var vCameraDataFolderPathIn = commandLineApplication
                .Option($@"{s_CameraDataFolderPathInShortSwitch}|{s_CameraDataFolderPathInLongSwitch} <CameraDataFolderIn>", 
                    @"The path of the folder containing the unzipped camera data files.", CommandOptionType.SingleValue)
                .IsRequired(false, @"You must provide the path of the camera data folder.")
                .Accepts(x => x.ExistingDirectory());

            // IsRequired with false makes the option mandatory and rejects empty strings. Both
            // Accepts validators must pass, so the path must match the trajectory extension
            // pattern and also name an existing file.
            var vTrajFilePathIn = commandLineApplication
                .Option($@"{s_ScannerTrajectoryFilePathInShortSwitch}|{s_ScannerTrajectoryFilePathInLongSwitch} <TrajectoryFileIn>",
                    $@"The path of scanner trajectory data file. (.{FileTypeUtilities.GsTrajFileExtension} or  .{FileTypeUtilities.TextFileExtension})", CommandOptionType.SingleValue)
                .IsRequired(false, @"You must provide a trajectory data file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());
            // LegalFilePath checks only that the path is well formed, so the output file need not
            // exist yet.
            var vGSVisionFilePathOut = commandLineApplication
                .Option($@"{s_GSVisionFilePathOutShortSwitch}|{s_GSVisionFilePathOutLongSwitch} <GSVisionFileOut>",
                    $@"The path of the .{FileTypeUtilities.GsVisionFileExtension} pose output file. (.{FileTypeUtilities.GsVisionFileExtension})", CommandOptionType.SingleValue)
                .IsRequired(false, $@"You must provide a {FileTypeUtilities.GsVisionFileExtension} output file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSVisionFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());



            // Stitching Options and Mandatories:
            var vDotGarvitorFileIn = commandLineApplication
                .Option($@"{s_DotGarvitorFileInShortSwitch}|{s_DotGarvitorFileInLongSwitch} <DotGarvitorFileIn>",
                    @"[Required for stitching and filtering]: The .garvitor data file.", CommandOptionType.SingleValue) 
                .Accepts(x => x.RegularExpression(ConsoleUtilites.DotGarviTorFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // The stitching and pose-only options are not marked required, so the parser accepts a
            // run that has none of them.
            var vImageTimesFileOut = commandLineApplication
                .Option($@"{s_ImageTimesFileOutShortSwitch}|{s_ImageTimesFileOutLongSwitch} <ImageTimesOut>",
                    @"[Required for stitching]: The path of the image times output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());


            // Non-stitching Options and Mandatories
            var vImageTimesFileIn = commandLineApplication
                .Option($@"{s_ImageTimesFileInShortSwitch}|{s_ImageTimesFileInLongSwitch} <ImageTimesIn>",
                    $@"[Required for pose creation only]: The path of the image times input file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // Parsed as a double; a value outside -10 to 10 fails validation and makes Execute
            // return non-zero.
            var vAdditionalTimeOffset = commandLineApplication
                .Option<double>($@"{s_TimeOffsetShortSwitch}|{s_TimeOffsetLongSwitch} <TimeOffset>",
                    @"[Optional] The additional time offset (in seconds) to subtract from the image times.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(-10, 10));

            var vDatasetName = commandLineApplication
                .Option($@"{s_DatasetNameShortSwitch}|{s_DatasetNameLongSwitch} <DatasetName>",
                    @"[Optional] An identifying name for the data set.", CommandOptionType.SingleValue);

            // The help text embeds the current default ScannerType read from the settings object.
            // The regex limits input to the names that ScannerTypeUtilities lists.
            var vScannerType = commandLineApplication
                .Option($@"{s_ScannerTypeShortSwitch}|{s_ScannerTypeLongSwitch} <ScannerType>",
                    $@"[Optional] The scanner type ({ScannerTypeUtilities.GetBaseOptions().NameOptionsText()}). Default {m_ImagePoseFileCreatorSettings.ScannerType.ToString()}.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ScannerTypeUtilities.GetBaseOptions().NameRegex()));

            var vCameraCalFilePathIn = commandLineApplication
                .Option($@"{s_CameraCalFilePathInShortSwitch}|{s_CameraCalFilePathInLongSwitch} <CameraCalFileIn>",
                    $@"[Optional] The path of the camera calibration file to read. " +
                    $@"(.{FileTypeUtilities.JsonFileExtension}) The file in the camera data folder will be used by default.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            var vOrbitFilePathOut = commandLineApplication
                .Option($@"{s_OrbitFileOutShortSwitch}|{s_OrbitFileOutLongSwitch} <OrbitFileOut>",
                    $@"[Optional] The path of the Orbit output file. Default is for no Orbit output file. (.{FileTypeUtilities.CSVFileExtension})", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.CSVFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            var vTerraFilePathOut = commandLineApplication
                .Option($@"{s_TerraFileOutShortSwitch}|{s_TerraFileOutLongSwitch} <TerraFileOut>",
                    $@"[Optional] The path of the TerraPhoto output file. Default is for no TerraPhoto output file. (.{FileTypeUtilities.CSVFileExtension})", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.CSVFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());


            var vAllImages = commandLineApplication
                .Option<bool>($@"{s_AllImagesRetainedShortSwitch}|{s_AllImagesRetainedLongSwitch}",
                    @"[Optional] Retain all images (no image filtering).", CommandOptionType.NoValue);


            var vOutputFisheyeImagesSwitch = commandLineApplication
                .Option<bool>($@"{s_OutputFisheyesLongSwitch}",
                    @"[Optional] Output fisheye images into the images folder.", CommandOptionType.NoValue);


            // The filtering settings add their own switches to the same application, so they share
            // one parse and one help listing.
            m_ImageFilteringSettings.ConfigureCommandLineOptions(commandLineApplication);


            // Set only inside the OnExecute handler. It tells a real run apart from a help
            // request, which also makes Execute return 0.
            bool gotValues = false;

            commandLineApplication.OnExecute(() =>
                                             {
                                                 gotValues = true;
                                                 return 0;
                                             });

            try
            {
                // A non-zero result means a validator rejected a value and the library has already
                // reported it. Exceptions such as an unrecognized switch are caught below and
                // logged.
                if ( commandLineApplication.Execute(args) != 0 || !gotValues )
                {
                    return false;
                }

                m_CameraDataFolderPathIn = vCameraDataFolderPathIn.Value();
                m_DotGarvitorFileIn = vDotGarvitorFileIn.Value();
                
                m_ImagePoseFileCreatorSettings.TrajectoryFileIn = vTrajFilePathIn.Value();
                // Both settings objects are given the same trajectory path.
                m_ImageFilteringSettings.TrajectoryFileIn = m_ImagePoseFileCreatorSettings.TrajectoryFileIn;


                m_ImagePoseFileCreatorSettings.GSVisionFileOut = vGSVisionFilePathOut.Value();

                // Without this check an absent offset leaves the field at 0, not a parsed value.
                if ( vAdditionalTimeOffset.HasValue() )
                {
                    m_AdditionalTimeOffset = vAdditionalTimeOffset.ParsedValue;
                }

                m_ImagePoseFileCreatorSettings.DatasetName = vDatasetName.Value();


                if ( vScannerType.HasValue() )
                {
                    var enumString = vScannerType.Value();
                    // The regex at option setup restricts input to enum names. Enum.Parse is
                    // case-sensitive here, and any value it cannot map throws into the catch
                    // below, so the method returns false.
                    m_ImagePoseFileCreatorSettings.ScannerType = (ScannerType)Enum.Parse(typeof(ScannerType), enumString);

                    // Copied only when given; otherwise each settings object keeps the scanner
                    // type it already held.
                    m_ImageFilteringSettings.ScannerType = m_ImagePoseFileCreatorSettings.ScannerType;
                }

                m_ImageTimesFileOut = vImageTimesFileOut.Value();
                m_ImageTimesFileIn = vImageTimesFileIn.Value();

                m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn = vCameraCalFilePathIn.Value();

                m_ImagePoseFileCreatorSettings.OrbitFileOut = vOrbitFilePathOut.Value();

                m_ImagePoseFileCreatorSettings.TerraFileOut = vTerraFilePathOut.Value();


                m_ImageFilteringSettings.ParseCommandLineOptions();
                m_ImageFilteringSettings.UseAllImages = vAllImages.HasValue();


                m_InstaProcessorSettings.OutputFisheyeImages = vOutputFisheyeImagesSwitch.HasValue();

                return true;
            }

            catch ( Exception ex )
            {
                m_Logger.Error($@"Command Line argument error: {ex.Message}");
                return false;
            }
        }
        #endregion Setup
        
        
        #region Processing data

        /// <summary>
        /// Logs the application version, then builds one ImageProcessor from every field that
        /// ParseCommandLine set, passing the logger's Info and Warning methods as callbacks. It
        /// returns the processor's success flag and error message unchanged. It must run only after
        /// a successful parse, since unset fields reach the processor as null or 0.
        /// </summary>
        private bool ProcessData(out string errorMessage)
        {
            var commandLIneVersion = ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());
            ProgressUpdater($@"Application version: {commandLIneVersion}");

            var processor = new ImageProcessor(m_CameraDataFolderPathIn,
                                               m_DotGarvitorFileIn,
                                               m_ImagePoseFileCreatorSettings,
                                               m_ImageFilteringSettings,
                                               m_InstaProcessorSettings,
                                               m_AdditionalTimeOffset,
                                               m_ImageTimesFileOut,
                                               m_ImageTimesFileIn,
                                               m_Logger.Info, 
                                               m_Logger.Warning);
            
            return processor.ProcessCameraData(out errorMessage);
        }
        #endregion Processing data
        #endregion Application control

    
    }
}
