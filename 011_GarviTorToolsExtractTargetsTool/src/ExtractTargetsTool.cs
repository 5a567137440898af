/*
 * Runs a command-line tool that reads a LAZ or LAS point cloud and extracts high-intensity targets
 * from it. Main creates the tool and calls RunCommandLine, which prints version details and then
 * calls ParseCommandLine, CheckLicensing and ProcessData in turn, ending through ExitWithError at
 * the first step that fails. ParseCommandLine fills the private fields from the options,
 * substituting defaults for omitted ones, and ProcessData passes those fields to
 * ExtractTargetsProcessor, so parsing has to finish before processing starts. Elapsed time is
 * reported only when processing succeeds.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Extensions;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.ExtractTargets.Common;

using McMaster.Extensions.CommandLineUtils;

using System;
using System.Reflection;

namespace GarviTor.Tools.ExtractTargets.Tool
{
    public class ExtractTargetsTool : LicensedConsole
    {
        /// <summary>
        /// Each option has a short and a long switch; ParseCommandLine joins the two into the
        /// "short|long &lt;Name&gt;" template the parser expects.
        /// </summary>
        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";
        private const string s_LAZFileShortSwitch = "-l";
        private const string s_LAZFileLongSwitch = "--LAZFile";
        private const string s_SubsampleRateShortSwitch = "-s";
        private const string s_SubsampleRateLongSwitch = "--subsampleRate";
        private const string s_OutputFolderShortSwitch = "-o";
        private const string s_OutputFolderLongSwitch = "--outputFolder";
        private const string s_LaserThresholdShortSwitch = "-t";
        private const string s_LaserThresholdLongSwitch = "--laserThreshold";
        private const string s_MinimumPointsShortSwitch = "-m";
        private const string s_MinimumPointsLongSwitch = "--minimumPoints";
        private const string s_ClusteringEpsilonShortSwitch = "-a";
        private const string s_ClusteringEpsilonLongSwitch = "--clusteringEpsilon";
        private const string s_ClusteringMinPointsShortSwitch = "-b";
        private const string s_ClusteringMinPointsLongSwitch = "--clusteringMinPoints";
        private const string s_MinimumCircularityShortSwitch = "-c";
        private const string s_MinimumCircularityLongSwitch = "--minimumCircularity";
        private const string s_MinimumSpreadShortSwitch = "-y";
        private const string s_MinimumSpreadLongSwitch = "--minimumSpread";
        private const string s_MaximumSpreadShortSwitch = "-x";
        private const string s_MaximumSpreadLongSwitch = "--maximumSpread";
        private const string s_DatasetNameShortSwitch = "-d";
        private const string s_DatasetNameLongSwitch = "--datasetName";
        private const string s_DebugModeShortSwitch = "-g";
        private const string s_DebugModeLongSwitch = "--debug";

        /// <summary>
        /// These fields are written only by ParseCommandLine, either from a supplied option or from
        /// its default, and are read later when processing starts.
        /// </summary>
        private string m_TrustedStorageFolder;
        private string m_LAZFile;
        private int m_SubsampleRate;
        private string m_OutputFolder;
        private double m_LaserThreshold;
        private int m_MinimumPoints;
        private double m_ClusteringEpsilon;
        private int m_ClusteringMinPoints;
        private double m_MinimumCircularity;
        private double m_MinimumSpread;
        private double m_MaximumSpread;
        private string m_DatasetName;
        private bool m_DebugMode;

        public ExtractTargetsTool() : base(new ExtractTargetsToolInfo())
        {
        }

        /// <summary>
        /// The instance carries the inherited console helpers and the option fields, so all of the
        /// work runs through it.
        /// </summary>
        static void Main(string[] args)
        {
            ExtractTargetsTool tool = new ExtractTargetsTool();
            tool.RunCommandLine(args);
        }

        private void RunCommandLine(string[] args)
        {
            // The release date line is skipped when the date is empty; the fingerprint line is
            // always written.
            if (!String.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));
            // The informational version is shown in the help description and in ProcessData's
            // progress message.
            var version = ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());
            // Parsing fails on a validation error, on an exception, or when help was requested.
            // The exit message is empty because the parser or the catch block has already reported
            // any error.
            if (!ParseCommandLine(args, version))
            {
                ExitWithError("");
                return;
            }

            string errorMessage = "";
            // Licensing is checked only after parsing succeeds, so asking for help or giving bad
            // arguments returns before any licensing check.
            if (!CheckLicensing(out errorMessage))
            {
                WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                ExitWithError("");
                return;
            }

            // The start time is taken after parsing and licensing, so the reported elapsed time
            // covers only target extraction.
            DateTime startTime = DateTime.Now;
            WriteToStdOut("Beginning reflective target extraction...");
            // On failure, the message set by the processor is what the tool exits with.
            if (!ProcessData(out errorMessage, version))
            {
                ExitWithError(errorMessage);
                return;
            }

            Exit("Reflective target extraction complete. " + startTime.FormatProcessingTime("Elapsed time"));
        }

        /// <summary>
        /// Builds a CommandLineApplication with one validated option per setting and runs it on
        /// args, then copies the parsed values or defaults into the fields. Returns false when
        /// validation fails, when help is shown, or when anything throws, and returns true only
        /// after every field has been set.
        /// </summary>
        private bool ParseCommandLine(string[] args, string version)
        {
            CommandLineApplication app = new CommandLineApplication();
            app.HelpOption();
            app.Name = "ExtractTargetsTool";
            app.Description = "Extract Targets Processor Version: " + version + Environment.NewLine + "Extracts high intensity targets from a point cloud.";

            // This option is optional, but when given it must name an existing directory.
            var trustedStorageOption = app.Option(string.Format("{0}|{1} <TrustedStorageLocation>", s_TrustedStorageShortSwitch, s_TrustedStorageLongSwitch), "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                                          .Accepts(x => x.ExistingDirectory());

            // The LAZ file is required and cannot be empty. The regex accepts only the listed
            // letter cases, so "a.laz" and "a.LAS" pass but "a.Laz" fails; the file must also
            // exist.
            var lazFileInOption = app.Option(string.Format("{0}|{1} <LAZFileIn>", s_LAZFileShortSwitch, s_LAZFileLongSwitch), "The LAZ file.", CommandOptionType.SingleValue)
                                     .IsRequired(false, "You must provide a LAZ file.")
                                     .Accepts(x => x.RegularExpression(".*\\.(laz|LAZ|las|LAS)$"))
                                     .Accepts(x => x.ExistingFile());

            // The range is inclusive, so 0 is accepted, and 0 is also the value used when the
            // option is omitted.
            var subsampleRateOption = app.Option<int>(string.Format("{0}|{1} <SubsampleRate>", s_SubsampleRateShortSwitch, s_SubsampleRateLongSwitch), "Rate at which points are subsampled during first round of clustering.", CommandOptionType.SingleValue)
                                            .Accepts(x => x.Range(0, Int32.MaxValue, "Subsample rate must be a positive integer"));

            // Required. LegalFilePath checks only that the path is well formed, not that the
            // folder exists.
            var outputFolderOption = app.Option(string.Format("{0}|{1} <OutputFolder>", s_OutputFolderShortSwitch, s_OutputFolderLongSwitch), "The folder to write the output file.", CommandOptionType.SingleValue)
                                        .IsRequired(false, "You must provide an output folder.")
                                        .Accepts(x => x.LegalFilePath());

            // Inclusive range from 0 to 1; 0.5 is used when the option is omitted.
            var laserThresholdOption = app.Option<double>(string.Format("{0}|{1} <LaserThreshold>", s_LaserThresholdShortSwitch, s_LaserThresholdLongSwitch), "Minimum intensity to detect a new laser point.", CommandOptionType.SingleValue)
                                          .Accepts(x => x.Range(0.0, 1.0, "Intensity threshold for laser point detection must be between 0 and 1."));

            // At least 1; 20 is used when the option is omitted.
            var minimumPointsOption = app.Option<int>(string.Format("{0}|{1} <MinimumPoints>", s_MinimumPointsShortSwitch, s_MinimumPointsLongSwitch), "Minimum laser points in a detected target.", CommandOptionType.SingleValue)
                                         .Accepts(x => x.Range(1, Int32.MaxValue, "Minimum points must be a positive integer"));

            // Any non-negative value is accepted; 0.1 is used when the option is omitted.
            var clusteringEpsilonOption = app.Option<double>(string.Format("{0}|{1} <ClusteringEpsilon>", s_ClusteringEpsilonShortSwitch, s_ClusteringEpsilonLongSwitch), "Epsilon value used during clustering.", CommandOptionType.SingleValue)
                                            .Accepts(x => x.Range(0.0, Double.MaxValue, "Epsilon value must be positive."));

            // Zero or more; 2 is used when the option is omitted.
            var clusteringMinPointsOption = app.Option<int>(string.Format("{0}|{1} <ClusteringMinPoints>", s_ClusteringMinPointsShortSwitch, s_ClusteringMinPointsLongSwitch), "Minimum number of neighbours used during clustering.", CommandOptionType.SingleValue)
                                              .Accepts(x => x.Range(0, Int32.MaxValue, "Minimum point values must be a positive integer"));

            // Inclusive range from 0 to 1; 0 is used when the option is omitted.
            var minimumCircularityOption = app.Option<double>(string.Format("{0}|{1} <MinimumCircularity>", s_MinimumCircularityShortSwitch, s_MinimumCircularityLongSwitch), "Minimum circularity of a detected target.", CommandOptionType.SingleValue)
                                              .Accepts(x => x.Range(0.0, 1.0, "Minimum circularity must be between 0 and 1."));

            var minimumSpreadOption = app.Option<double>(string.Format("{0}|{1} <MinimumSpread>", s_MinimumSpreadShortSwitch, s_MinimumSpreadLongSwitch), "Minimum spread of a detected target.", CommandOptionType.SingleValue)
                                              .Accepts(x => x.Range(0.0, Double.MaxValue, "Minimum spread must be positive."));
            
            // When omitted this becomes Double.MaxValue, which leaves no upper limit on spread.
            var maximumSpreadOption = app.Option<double>(string.Format("{0}|{1} <MaximumSpread>", s_MaximumSpreadShortSwitch, s_MaximumSpreadLongSwitch), "Maximum spread of a detected target.", CommandOptionType.SingleValue)
                                              .Accepts(x => x.Range(0.0, Double.MaxValue, "Maximum spread must be positive."));

            // No validator is attached; an omitted name becomes an empty string.
            var datasetNameOption = app.Option(string.Format("{0}|{1} <DatasetName>", s_DatasetNameShortSwitch, s_DatasetNameLongSwitch), "Name of the dataset, to prefix the control points file with.", CommandOptionType.SingleValue);
            // A NoValue switch, so passing the switch alone turns debug mode on through HasValue.
            var debugOption = app.Option<bool>(string.Format("{0}|{1}", s_DebugModeShortSwitch, s_DebugModeLongSwitch), "Will output clustered points and debug information for detected targets.", CommandOptionType.NoValue);

            // The handler runs only when parsing and validation pass and help was not requested,
            // so a false value after a zero return means help was shown.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0; // return 0 on a successful execute of the app
            });

            try
            {
                // A non-zero result means validation rejected an option.
                if (app.Execute(args) != 0)
                {
                    return false;
                }

                if (!gotValues)
                {
                    // Help was specified.
                    return false;
                }

                // Value() returns null for an omitted option, so the trusted storage folder may be
                // null here; the LAZ file and output folder are present because they are required.
                m_TrustedStorageFolder = trustedStorageOption.Value();
                m_LAZFile = lazFileInOption.Value();
                // ParsedValue is read only when the option was given, and the default applies
                // otherwise.
                m_SubsampleRate = subsampleRateOption.HasValue() ? subsampleRateOption.ParsedValue : 0;
                m_OutputFolder = outputFolderOption.Value();
                m_LaserThreshold = laserThresholdOption.HasValue() ? laserThresholdOption.ParsedValue : 0.5;
                m_MinimumPoints = minimumPointsOption.HasValue() ? minimumPointsOption.ParsedValue : 20;
                m_ClusteringEpsilon = clusteringEpsilonOption.HasValue() ? clusteringEpsilonOption.ParsedValue : 0.1;
                m_ClusteringMinPoints = clusteringMinPointsOption.HasValue() ? clusteringMinPointsOption.ParsedValue : 2;
                m_MinimumCircularity = minimumCircularityOption.HasValue() ? minimumCircularityOption.ParsedValue : 0;
                m_MinimumSpread = minimumSpreadOption.HasValue() ? minimumSpreadOption.ParsedValue : 0;
                m_MaximumSpread = maximumSpreadOption.HasValue() ? maximumSpreadOption.ParsedValue : Double.MaxValue;
                m_DatasetName = datasetNameOption.HasValue() ? datasetNameOption.Value() : "";
                m_DebugMode = debugOption.HasValue();
            }
            catch (Exception e)
            {
                // Catches anything thrown while parsing or reading values, such as an unrecognised
                // argument or a number that cannot be parsed, and reports it as an argument error.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }

            return true;
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Forwards to the inherited overload, passing the release date as the value to check
            // the license against.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage, string version)
        {
            ProgressUpdater("Application version: " + version);
            // The arguments are positional and must stay in the constructor's parameter order.
            // Swapping two arguments of the same type, such as two doubles, would still compile
            // but would pass the wrong settings. m_Logger comes from the base class.
            var etp = new ExtractTargetsProcessor(m_LAZFile, 
                                                  m_SubsampleRate,
                                                  m_OutputFolder, 
                                                  m_LaserThreshold, 
                                                  m_MinimumPoints, 
                                                  m_ClusteringEpsilon, 
                                                  m_ClusteringMinPoints, 
                                                  m_MinimumCircularity,
                                                  m_MinimumSpread,
                                                  m_MaximumSpread,
                                                  m_DatasetName,
                                                  m_DebugMode,
                                                  m_Logger);

            // The processor's result and error message are passed straight back to RunCommandLine.
            return etp.DoProcessing(out errorMessage);
        }
    }
}
