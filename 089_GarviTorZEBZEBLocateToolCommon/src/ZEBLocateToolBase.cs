/*
 * Provides the shared command-line front end for the ZEB Locate tools. The constructor registers
 * every option on one CommandLineApplication, and RunConsoleTool then parses the arguments, checks
 * licensing and runs GPS integration in that order, stopping at the first failure. Parsed file
 * paths and lever-arm values are copied into protected properties and a calibration object, ready
 * for when a derived class builds its integrator in CreateIntegrator. The integrator integrates
 * GPS, writes the transformed trajectory and, if a statistics path was given, writes processing
 * statistics. The final message then decides between a normal exit and an error exit.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.ZEB.GPSIntegration;
using GarviTor.ZEB.GPSIntegration.Calibration;
using GarviTor.ZEB.ZEBLocate.Common;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.IO;
using System.Reflection;

namespace GarviTor.ZEB.ZEBLocate.Tool.Common
{
    /// <summary>
    /// Base class of the ZEB Locate application.
    /// </summary>
    public abstract class ZEBLocateToolBase : LicensedConsole
    {
        #region Private/protected member variables and properties

        /// <summary>
        /// These switch strings are interpolated into the option templates inside the constructor,
        /// so changing one after an instance exists does not alter that instance's registered
        /// options. The lever-arm switches have only a short form.
        /// </summary>
        public static string s_ZebTrajectoryFileShortSwitch = "-j";
        public static string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";
        public static string s_GpsTrajectoryFileShortSwitch = "-g";
        public static string s_GpsTrajectoryFileLongSwitch = "--gpsTrajIn";
        public static string s_PointCloudFileShortSwitch = "-p";
        public static string s_PointCloudFileLongSwitch = "--pointcloudIn";
        public static string s_OutputPointCloudFileShortSwitch = "-o";
        public static string s_OutputPointCloudFileLongSwitch = "--pointcloudOut";
        public static string s_OutputProcessingStatsFileShortSwitch = "-s";
        public static string s_OutputProcessingStatsFileLongSwitch = "--processingStatsOut";
        public static string s_LeverArmXSwitch = "-x";
        public static string s_LeverArmYSwitch = "-y";
        public static string s_LeverArmZSwitch = "-z";
        public static string s_TrustedStorageShortSwitch = "-n";
        public static string s_TrustedStorageLongSwitch = "--trustedStorage";


        /// <summary>
        /// Options are registered in the constructor and read back only after Execute has parsed
        /// the arguments; GetValuesFromCommandLine copies their values into the properties below.
        /// </summary>
        protected CommandLineApplication m_CommandLineApplication;
        protected CommandOption m_ZebTrajFileCommandOption;
        protected CommandOption m_GpsTrajFileCommandOption;
        protected CommandOption m_PointCloudFileCommandOption;
        protected CommandOption m_OutputPointCloudFileCommandOption;
        protected CommandOption m_OutputProcessingStatsFileCommandOption;
        protected CommandOption<double> m_LeverArmXCommandOption;
        protected CommandOption<double> m_LeverArmYCommandOption;
        protected CommandOption<double> m_LeverArmZCommandOption;
        protected CommandOption m_TrustedStorageFolderCommandOption;

        /// <summary>
        /// Each of these holds null when its option was not given, because it is copied straight
        /// from CommandOption.Value().
        /// </summary>
        protected string ZebTrajectoryFile{get; private set;}
        protected string GpsTrajectoryFile { get; private set; }
        protected string PointCloudFile { get; private set; }
        protected string OutputPointCloudFile { get; private set; }
        protected string OutputProcessingStatsFile { get; private set; }
        protected string TrustedStorageFolder { get; private set; }

        /// <summary>
        /// Replaced with a new instance on each ParseCommandLine call, before the lever-arm values
        /// are written into it.
        /// </summary>
        protected GpsSystemCalibrationInfo CalibrationInfo { get; private set; }
        /// <summary>
        /// Created fresh in DoProcessing just before CreateIntegrator is called.
        /// </summary>
        protected GpsProcessingOptions ProcessingOptions { get; private set; }

        #endregion Private/protected member variables and properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ZEBLocateToolBase()
            : base(new LocateToolInfo())
        {
            m_CommandLineApplication = new CommandLineApplication();
            // Adds the standard help switch; when help is requested the execute handler does not
            // run, and ParseCommandLine treats that as a failed parse.
            m_CommandLineApplication.HelpOption();
            m_CommandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
            m_CommandLineApplication.Description = new LocateToolInfo().ApplicationTitle + " Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // IsRequired(false, ...) leaves the option optional, so its message is not enforced; a
            // given path must match the trajectory extension pattern and name an existing file.
            m_ZebTrajFileCommandOption = m_CommandLineApplication
                .Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFile>",
                "The ZEB trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            m_GpsTrajFileCommandOption = m_CommandLineApplication
                .Option($"{s_GpsTrajectoryFileShortSwitch}|{s_GpsTrajectoryFileLongSwitch} <GPSTrajFile>",
                "The GPS trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a GPS trajectory file path.")
                .Accepts(x => x.ExistingFile());

            // The extension must be las or laz in all lower or all upper case, so input.laz passes
            // but input.Laz fails the regex.
            m_PointCloudFileCommandOption = m_CommandLineApplication
                .Option($"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>",
                "The point cloud file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a point cloud file path.")
                .Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$"))
                .Accepts(x => x.ExistingFile());

            // Output paths only need to be legal paths, not existing files.
            m_OutputPointCloudFileCommandOption = m_CommandLineApplication
                .Option($"{s_OutputPointCloudFileShortSwitch}|{s_OutputPointCloudFileLongSwitch} <PointCloudFileOut>",
                "The file path for the geo-referenced point cloud output.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$"))
                .Accepts(x => x.LegalFilePath());

            // Only a name ending in .json or .JSON passes; when the option is omitted, no
            // statistics file is written.
            m_OutputProcessingStatsFileCommandOption = m_CommandLineApplication
                .Option($"{s_OutputProcessingStatsFileShortSwitch}|{s_OutputProcessingStatsFileLongSwitch} <ProcessingStatsFileOut>",
                "The file path for the processing statistics.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(json|JSON)$"))
                .Accepts(x => x.LegalFilePath());

            // The lever-arm options parse as double; when one is absent, ParsedValue stays at the
            // default of 0, and that 0 is what gets copied into CalibrationInfo.
            m_LeverArmXCommandOption = m_CommandLineApplication
                .Option<double>($"{s_LeverArmXSwitch} <LeverArmX>",
                               "The Lever Arm X value.",
                               CommandOptionType.SingleValue)
               .IsRequired(false, "You must provide a Lever Arm X value.");

            m_LeverArmYCommandOption = m_CommandLineApplication
                .Option<double>($"{s_LeverArmYSwitch} <LeverArmY>",
                               "The Lever Arm Y value.",
                               CommandOptionType.SingleValue)
               .IsRequired(false, "You must provide a Lever Arm Y value.");

            m_LeverArmZCommandOption = m_CommandLineApplication
                .Option<double>($"{s_LeverArmZSwitch} <LeverArmZ>",
                               "The Lever Arm Z value.",
                               CommandOptionType.SingleValue)
               .IsRequired(false, "You must provide a Lever Arm Z value.");

            // If given, this must name an existing directory.
            m_TrustedStorageFolderCommandOption = m_CommandLineApplication.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());
        }

        #endregion Constructor

        #region Protected/private methods

        /// <summary>
        /// Run the console tool - this will attempt to process command line parameters and then process the tool
        /// </summary>
        /// <param name="args">Command line arguments</param>
        protected void RunConsoleTool(string[] args)
        {
            // The release date is printed only when the licensing properties supply one, while the
            // fingerprint line below is printed on every run.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($"Binary licensing fingerprint: {GarviTor.Licensing.Utilities.GeneralLicensing.GetLicensingFingerprint()}");

            // Argument errors have already been reported during parsing, or help has been shown,
            // so the error exit carries an empty message.
            if (!ParseCommandLine(args))
            {
                ExitWithError("");
                return;
            }

            // Licensing is checked only after a successful parse, so showing help or rejecting
            // arguments does not reach the licence check.
            if (!CheckLicensing(out string errorMessage))
            {
                WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                ExitWithError("");
                return;
            }

            bool result = DoProcessing(out string message);

            // DoProcessing as shown sets a non-empty message on every return path, so one of the
            // two exits below is taken unless it throws.
            if (!string.IsNullOrEmpty(message))
            {
                if (result)
                {
                    Exit(message);
                    return;
                }
                else
                {
                    ExitWithError(message);
                    return;
                }
            }
        }

        /// <summary>
        /// Parse the command line
        /// </summary>
        /// <param name="args">The command line args</param>
        /// <returns>True if parsing was OK</returns>
        protected bool ParseCommandLine(string[] args)
        {
            // This must be recreated before GetValuesFromCommandLine runs, because that method
            // writes the lever arms into it.
            CalibrationInfo = new GpsSystemCalibrationInfo();

            // Set up default processing parameters
            bool gotValues = false;
            // The handler runs only after parsing and option validation succeed; gotValues records
            // that it ran, since Execute can also return 0 without calling it, for example when
            // help is shown.
            m_CommandLineApplication.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // Either a non-zero code, such as one from an option failing its Accepts
                // validation, or a handler that never ran counts as a failed parse.
                if (0 != m_CommandLineApplication.Execute(args) || !gotValues)
                {
                    return false;
                }

                if (!GetValuesFromCommandLine(out string errorString))
                {
                    WriteToStdErr("Command Line argument error: " + errorString);
                    return false;
                }                

                return true;

            }
            catch (Exception ex)
            {
                // Exceptions thrown while parsing, such as for an unrecognised switch, are
                // reported as argument errors and turned into a false result rather than
                // propagated.
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Parses the command line and populates the configuration object
        /// </summary>
        /// <param name="errorMessage">Any error messages returned</param>
        /// <returns>True if no error</returns>
        protected virtual bool GetValuesFromCommandLine(out string errorMessage)
        {
            // The base version always succeeds; an override can add its own checks and return
            // false with a message, which ParseCommandLine then prints.
            errorMessage = "";

            ZebTrajectoryFile = m_ZebTrajFileCommandOption.Value();
            GpsTrajectoryFile = m_GpsTrajFileCommandOption.Value();
            PointCloudFile = m_PointCloudFileCommandOption.Value();
            OutputPointCloudFile = m_OutputPointCloudFileCommandOption.Value();
            OutputProcessingStatsFile = m_OutputProcessingStatsFileCommandOption.Value();
            TrustedStorageFolder = m_TrustedStorageFolderCommandOption.Value();

            // Absent lever-arm options give 0 here, so a run without -x, -y or -z uses a zero
            // offset on that axis.
            CalibrationInfo.LeverArmX = m_LeverArmXCommandOption.ParsedValue;
            CalibrationInfo.LeverArmY = m_LeverArmYCommandOption.ParsedValue;
            CalibrationInfo.LeverArmZ = m_LeverArmZCommandOption.ParsedValue;

            return true;
        }

        /// <summary>
        /// Check the license of the application
        /// </summary>
        /// <param name="errorMessage">Returned error message if not licensed OK</param>
        /// <returns>True if application is licensed</returns>
        private bool CheckLicensing(out string errorMessage)
        {
            // Delegates to the base class, passing the release date from the licensing properties.
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        /// <summary>
        /// Create the integrator and perform GPS integration.
        /// </summary>
        /// <param name="message">Any message to return - used for error logging if result was not OK.</param>
        /// <returns>True if GPS operation was OK</returns>
        private bool DoProcessing(out string message)
        {
            // Set before CreateIntegrator so a derived class building the integrator can use this
            // instance.
            ProcessingOptions = new GpsProcessingOptions();

            // A derived class supplies the integrator; this runs only after parsing and licensing
            // have succeeded, so the protected properties are already populated.
            GpsIntegrationBase integrator = CreateIntegrator();

            // Deletes any existing file at the integrator's output path, so an earlier result is
            // not left in place if integration then fails.
            if (File.Exists(integrator.OutputFilePath))
            {
                File.Delete(integrator.OutputFilePath);
            }

            // Each step runs only if the one before it succeeded, and the first failure returns
            // with its text behind a common prefix, which RunConsoleTool passes to ExitWithError.
            if (!integrator.IntegrateGPS(out message))
            {
                message = "GPS integration failure: " + message;
                return false;
            }

            // The transformed trajectory is written only after integration has succeeded.
            if (!integrator.WriteTransformedTrajectoryToFiles(out string outputMessage))
            {
                message = "GPS integration failure: Cannot write transformed trajectory files: " + outputMessage;
                return false;
            }

            // Statistics are written only when an output path was given; the property is null when
            // the option was omitted, so IsNullOrEmpty skips this step.
            if (!string.IsNullOrEmpty(OutputProcessingStatsFile))
            {
                if (!integrator.WriteProcessingInformationToFile(OutputProcessingStatsFile, out outputMessage))
                {
                    message = "GPS integration failure: Cannot write processing statistics file: " + outputMessage;
                    return false;
                }
            }

            // This replaces any text left in message by the integration call, so a successful run
            // always ends with the same completion message.
            message = "GPS integration complete.";

            return true;
        }

        /// <summary>
        /// Configures the Integrator with the proper configuration file.
        /// </summary>
        /// <returns>The configured integrator.</returns>
        protected abstract GpsIntegrationBase CreateIntegrator();
        #endregion Protected/private methods
    }
}
