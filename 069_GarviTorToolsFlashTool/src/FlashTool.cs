/*
 * Implements a licensed console tool that reads a subcommand from the command line, checks the
 * licence, and then runs one of two point-cloud processors. Main keeps the machine awake around
 * RunCommandLine, which logs build details, parses arguments, checks licensing, processes, and
 * reports elapsed time. Each step stops the run with an error exit if it fails. Three settings
 * objects are held on the tool instance, filled by the subcommand option classes through ref
 * parameters, and then read by ProcessData to choose and configure the processor.
 * SingleStaticCommandLineOptions registers the SingleStatic subcommand and turns its options into
 * settings, including a scanner position vector.
 */
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Logging;
using GarviTor.Tools.Flash.Common;
using McMaster.Extensions.CommandLineUtils; 
using MathNet.Numerics.LinearAlgebra; 
using System;
using GarviTor.General.Extensions;



namespace GarviTor.Tools.Flash.Tool
{
    public class FlashTool : LicensedConsole
    {
        private static void Main(string[] args)
        {
            FlashTool flash = new FlashTool();
            try
            {
                // Sleep prevention is switched on before any work starts; the finally block
                // restores the console state even if parsing or processing throws.
                ConsoleExecutionState.RemainActiveDuringSleep();
                flash.RunCommandLine(args);
            }
            finally
            {
                ConsoleExecutionState.Reset();
            }
        }
        /// <summary>
        /// These settings objects exist before parsing so they can be handed to the option classes
        /// at registration time; the parse methods may replace them through ref.
        /// </summary>
        private FlashProcessorSettings m_FlashProcessorSettings = new FlashProcessorSettings();
        private StaticExtractionSettings m_StaticExtractionSettings = new StaticExtractionSettings();

        private ColouriserProcessorSettings m_ColouriserProcessorSettings = new ColouriserProcessorSettings();

        public FlashTool() : base(new FlashToolInfo())
        {
        }
        /// <summary>
        /// Runs the steps in a fixed order: parse, then licence check, then processing. Each
        /// failure calls ExitWithError and returns, so later steps never run on bad input or
        /// without a licence.
        /// </summary>
        private void RunCommandLine(string[] args)
        {
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater("Binary version: " + AppLicensingProperties.ReleaseDate);
            }

            ProgressUpdater("Binary licensing fingerprint: " + GeneralLicensing.GetLicensingFingerprint());

            // The version may be null; it is passed on with the null-forgiving operator and only
            // appears in help text and progress messages.
            string? version = ConsoleUtilites.TryGetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());
            if (!ParseCommandLine(args, version!))
            {
                // An empty message is passed because the parser or the option classes have already
                // written their own error to stderr.
                ExitWithError("");
                return;
            }

            string errorMessage = string.Empty;
            if (!CheckLicensing(out errorMessage))
            {
                ExitWithError("Cannot process due to licensing issue: " + errorMessage);
                return;
            }

            // Captured just before processing so the elapsed time reported on exit covers
            // processing only, not parsing or licensing.
            DateTime startDT = DateTime.Now;
            WriteToStdOut("Starting FLASH...");
            if (!ProcessData(out errorMessage, version!))
            {
                ExitWithError(errorMessage);
                return;
            }

            Exit("FLASH operation complete. " + startDT.FormatProcessingTime("Elapsed time"));
        }
        /// <summary>
        /// Registers the subcommands on one parser and runs it. Afterwards it checks which
        /// subcommand handler fired and lets only that one convert its options into settings.
        /// Returns false when nothing usable was selected.
        /// </summary>
        private bool ParseCommandLine(string[] args, string version)
        {
            CommandLineApplication commandLineParser = new CommandLineApplication();
            commandLineParser.HelpOption(true);
            commandLineParser.Name = "Flash.Tool";
            commandLineParser.Description = "Flash Processor Version: " + version + Environment.NewLine + "Converts a mobile scan into a series of static point clouds.";

            // Both option classes attach their subcommands to the same parser in their
            // constructors, so they must be created before Execute is called.
            SingleStaticCommandLineOptions singleStatic = new SingleStaticCommandLineOptions(commandLineParser, m_FlashProcessorSettings);
            ExtractStaticsCommandLineOptions extractStaticPoints = new ExtractStaticsCommandLineOptions(commandLineParser, m_FlashProcessorSettings, m_StaticExtractionSettings);
            bool gotValues = false;
            // This handler belongs to the root command, so it fires only when arguments select no
            // subcommand; the flag is then used to reject the call.
            commandLineParser!.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });
            try
            {
                int result = commandLineParser.Execute(args);
                if (result != 0)
                {
                    // already processed by McMaster.Extensions, return false
                    return false;
                }
                // A root-level run with no subcommand is treated as an error, not as a request to
                // do nothing.
                if (gotValues)
                {
                    WriteToStdErr("Specify a subcommand");
                    return false;
                }

                // SingleStatic is checked first; if its handler did not fire, the extract-statics
                // subcommand is tried. If neither fired, parsing reports failure.
                if (singleStatic.GotValues)
                {
                    if (!singleStatic.ParseCommandLine(ref m_FlashProcessorSettings, m_Logger, out string errorMessage))
                    {
                        WriteToStdErr(errorMessage);
                        return false;
                    }
                }
                else if (extractStaticPoints.GotValues)
                {
                    // The extract-statics path may update all three settings objects, including
                    // the colouriser settings that the single-static path never touches.
                    if (!extractStaticPoints.ParseCommandLine(ref m_FlashProcessorSettings, ref m_StaticExtractionSettings, ref m_ColouriserProcessorSettings, m_Logger, out string errorMessage))
                    {
                        WriteToStdErr(errorMessage);
                        return false;
                    }
                }
                else { return false; }
                return true;
            }
            catch (Exception ex)
            {
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Passes the release date into the base licence check, so the outcome can depend on the
        /// build's release date.
        /// </summary>
        private bool CheckLicensing(out string errorMessage) => base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        /// <summary>
        /// Picks the processor from the ExtractStatics flag that the subcommand parsers set. A true
        /// flag selects multiple-static extraction with all three settings objects; otherwise
        /// single-static input uses only the flash settings.
        /// </summary>
        private bool ProcessData(out string errorMessage, string version)
        {
            ProgressUpdater("Application version: " + version);

            FlashProcessor flash;
            if (m_FlashProcessorSettings.ExtractStatics)
            {
                flash = new FlashMultipleStaticExtraction(m_FlashProcessorSettings, m_StaticExtractionSettings, m_ColouriserProcessorSettings, m_Logger);
            }
            else
            {
                flash = new FlashSingleStaticScanInput(m_FlashProcessorSettings, m_Logger);
            }

            return flash.Run(out errorMessage);
        }
    }


    /// <summary>
    /// Defines the SingleStatic subcommand's switches and maps their parsed values onto
    /// FlashProcessorSettings. Common switches are delegated to CommonCommandLineOptions.
    /// </summary>
    public class SingleStaticCommandLineOptions
    {
        private const string s_PointCloudInShortSwitch = "-p";
        private const string s_PointCloudInLongSwitch = "--staticPointCloudIn";
        private const string s_FullPointCloudInShortSwitch = "-f";
        private const string s_FullPointCloudInLongSwitch = "--fullPointCloudIn";
        private const string s_ScannerPositionXShortSwitch = "-x";
        private const string s_ScannerPositionXLongSwitch = "--scannerPositionX";
        private const string s_ScannerPositionYShortSwitch = "-y";
        private const string s_ScannerPositionYLongSwitch = "--scannerPositionY";
        private const string s_ScannerPositionZShortSwitch = "-z";
        private const string s_ScannerPositionZLongSwitch = "--scannerPositionZ";
        private CommonCommandLineOptions m_CommonCommandLineOptions;
        private CommandOption m_StaticPointCloudFileInPathOption;
        private CommandOption m_FullPointCloudFileInPathOption;
        private CommandOption<double> m_ScannerPositionXCoordinateOption;
        private CommandOption<double> m_ScannerPositionYCoordinateOption;
        private CommandOption<double> m_ScannerPositionZCoordinateOption;

        /// <summary>
        /// Set by the subcommand's execute handler, so it is true only when SingleStatic was the
        /// command that ran.
        /// </summary>
        public bool GotValues { get; private set; }
        public SingleStaticCommandLineOptions(CommandLineApplication app, FlashProcessorSettings settings)
        {
            m_CommonCommandLineOptions = new CommonCommandLineOptions();

            // Falls back to the assembly's formatted version number when no informational version
            // is available, so the description always shows a version string.
            string version = ConsoleUtilites.GetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());
            if (string.IsNullOrEmpty(version))
            {
                version = ConsoleUtilites.FormatVersion(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version!);
            }

            // The option fields are assigned inside this configuration callback, and
            // ParseCommandLine reads them later.
            app.Command("SingleStatic", commandLineParser =>
            {
                commandLineParser.Description = "Flash Processor Version: " + version + Environment.NewLine + "Perform a resampling and interpolation on a single static point cloud.";
                // The input must be non-empty, end in .las or .laz, and name an existing file; the
                // parser applies these checks itself before the handler runs.
                m_StaticPointCloudFileInPathOption = commandLineParser.Option(string.Format("{0}|{1} <StaticPointCloudFileIn>", s_PointCloudInShortSwitch, s_PointCloudInLongSwitch), "The path of the static point cloud file to FLASH.", CommandOptionType.SingleValue)
                    .IsRequired(false, "You must provide a path for the static point cloud file.")
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                    .Accepts(x => x.ExistingFile("The point cloud input file does not exist"));

                // The common required options are added straight after the input path, and the
                // common optional ones after the scanner position switches; this order sets their
                // order in the help output.
                m_CommonCommandLineOptions.AddRequiredOptions(commandLineParser);

                // Unlike the static input, this path is optional, but when it is given it must
                // still be an existing .las or .laz file.
                m_FullPointCloudFileInPathOption = commandLineParser.Option(string.Format("{0}|{1} <FullPointCloudFileIn>", s_FullPointCloudInShortSwitch, s_FullPointCloudInLongSwitch), "[Optional]: The path of the full point cloud file. Points will be resampled to fill in missing data in the static", CommandOptionType.SingleValue)
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                    .Accepts(x => x.ExistingFile("The full point cloud input file does not exist"));

                m_ScannerPositionXCoordinateOption = commandLineParser.Option<double>(string.Format("{0}|{1} <XCoordinate>", s_ScannerPositionXShortSwitch, s_ScannerPositionXLongSwitch), "[Optional]: The x position of the scanner in the full pointcloud for the duration of the subscan. Default: 0.0", CommandOptionType.SingleValue);

                m_ScannerPositionYCoordinateOption = commandLineParser.Option<double>(string.Format("{0}|{1} <YCoordinate>", s_ScannerPositionYShortSwitch, s_ScannerPositionYLongSwitch), "[Optional]: The y position of the scanner in the full pointcloud for the duration of the subscan. Default: 0.0", CommandOptionType.SingleValue);
                m_ScannerPositionZCoordinateOption = commandLineParser.Option<double>(string.Format("{0}|{1} <ZCoordinate>", s_ScannerPositionZShortSwitch, s_ScannerPositionZLongSwitch), "[Optional]: The z position of the scanner in the full pointcloud for the duration of the subscan. Default: 0.0", CommandOptionType.SingleValue);
                
                // Receives the settings object so the common optional switches can be set up
                // against it.
                m_CommonCommandLineOptions.AddOptionalOptions(commandLineParser, settings);

                commandLineParser.OnExecute(() =>
                {
                    GotValues = true;
                    return 0;
                });
            });
        }

        /// <summary>
        /// Copies the parsed option values into settings, then lets the common options finish the
        /// job. Any exception, such as a value that cannot be converted, becomes a false result
        /// with a message instead of propagating.
        /// </summary>
        public bool ParseCommandLine(ref FlashProcessorSettings settings, Logger logger, out string errorMessage)
        {
            try
            {
                // Marks the settings for the single-static processor, which is how ProcessData
                // later picks FlashSingleStaticScanInput.
                settings.ExtractStatics = false;
                settings.PointCloudFileInPath = m_StaticPointCloudFileInPathOption.Value()!;
                // FullPointCloudFileInPath is only overwritten when the switch was given;
                // otherwise any existing value is kept.
                if (m_FullPointCloudFileInPathOption.HasValue())
                {
                    settings.FullPointCloudFileInPath = m_FullPointCloudFileInPathOption.Value()!;
                }

                // Unset coordinates stay 0.0. For example, passing only -x 5 gives a position of
                // (5, 0, 0), and passing none gives (0, 0, 0).
                double[] positionOfDevice = new double[3];
                if (m_ScannerPositionXCoordinateOption.HasValue() || m_ScannerPositionYCoordinateOption.HasValue() || m_ScannerPositionZCoordinateOption.HasValue())
                {
                    if (m_ScannerPositionXCoordinateOption.HasValue())
                    {
                        positionOfDevice[0] = m_ScannerPositionXCoordinateOption.ParsedValue;
                    }
                    if (m_ScannerPositionYCoordinateOption.HasValue())
                    {
                        positionOfDevice[1] = m_ScannerPositionYCoordinateOption.ParsedValue;
                    }
                    if (m_ScannerPositionZCoordinateOption.HasValue())
                    {
                        positionOfDevice[2] = m_ScannerPositionZCoordinateOption.ParsedValue;
                    }
                }
                // A three-element position vector is always stored, even when no coordinate switch
                // was supplied.
                settings.ScannerPosition = Vector<double>.Build.DenseOfArray(positionOfDevice);

                // The common options are parsed last and supply the error message, which also
                // gives errorMessage its value on the success path.
                if (!m_CommonCommandLineOptions.ParseCommandLine(ref settings, logger, out errorMessage))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Command Line argument error: " + ex.Message;
                return false;
            }

            return true;
        }   
    }
}
