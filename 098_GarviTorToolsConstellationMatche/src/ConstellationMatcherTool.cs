/*
 * Command-line entry point that reads control point file paths and matching settings, checks the
 * licence, then passes everything to ConstellationMatcherProcessor to compute the alignment
 * transform and write its reports. Main runs three stages in a fixed order (parsing, licensing,
 * processing) and stops at the first one that fails, exiting through ExitWithError.
 * ParseCommandLine is the only method that writes the m_ fields, and ProcessData reads them
 * afterwards, so processing must not run before a successful parse. Progress text from the
 * processor reaches standard output through the WriteToStdOut callback.
 */
#pragma warning disable CS1591 //Disables missing member warnings, put back in to find members missing comments
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.ConstellationMatcher.Common;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Linq;
using System.Reflection;

namespace GarviTor.Tools.ConstellationMatcher.Tool
{
    public class ConstellationMatcherTool : LicensedConsole
    {
        /// <summary>
        /// Hands a ConstellationMatcherInfo instance to the LicensedConsole base, which supplies
        /// the output, exit and licensing helpers used throughout the class.
        /// </summary>
        public ConstellationMatcherTool() : base(new ConstellationMatcherInfo())
        {
        }

        private static void Main(string[] args)
        {
            ConstellationMatcherTool consoleApplication = new ConstellationMatcherTool();

            // A false result covers bad arguments, failed validation and a help request, because
            // in none of these cases has the OnExecute callback run. The process exits before
            // licensing is checked.
            if (!consoleApplication.ParseCommandLine(args))
            {
                consoleApplication.ExitWithError("");
                return;
            }

            string errorMessage = ""; 

            // Licensing is checked only after parsing succeeds and before any input file is
            // opened. A failure writes the reason to standard error rather than passing it to
            // ExitWithError.
            if (!consoleApplication.CheckLicensing(out errorMessage))
            {
                consoleApplication.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                consoleApplication.ExitWithError("");
                return;
            }

            consoleApplication.WriteToStdOut("Finding control point alignment transformation...");

            // On failure, the processor's own error message becomes the exit message.
            if (!consoleApplication.ProcessData(out errorMessage))
            {
                consoleApplication.ExitWithError(errorMessage);
                return;
            }

            consoleApplication.Exit("Control point alignment transformation found.");
        }

        #region Command Line Arguments

        private const string s_GroundTruthControlPointsFileShortSwitch = "-g";
        private const string s_GroundTruthControlPointsFileLongSwitch = "--groundTruthControlPointsFile";

        private const string s_DetectedControlPointsFileShortSwitch = "-d";
        private const string s_DetectedControlPointsFileLongSwitch = "--detectedControlPointsFile";

        private const string s_MinimumControlPointsCountShortSwitch = "-m";
        private const string s_MinimumControlPointsCountLongSwitch = "--minimumControlPointsCount";

        private const string s_DistanceDisparityMatchThresholdShortSwitch = "-e";
        private const string s_DistanceDisparityMatchThresholdLongSwitch = "--distanceDisparityMatchThreshold";

        private const string s_ExpectedControlPointsCountShortSwitch = "-x";
        private const string s_ExpectedControlPointsCountLongSwitch = "--expectedControlPointsCount";

        private const string s_TransformFilePathShortSwitch = "-t";
        private const string s_TransformFilePathLongSwitch = "--transformFilePath";

        private const string s_DatasetNameShortSwitch = "-s";
        private const string s_DatasetNameLongSwitch = "--datasetName";

        private const string s_SurveyErrorFileShortSwitch = "-f";
        private const string s_SurveyErrorFileLongSwitch = "--surveyErrorFile";

        private const string s_DashboardFilePathShortSwitch = "-b";
        private const string s_DashboardFilePathLongSwitch = "--dashboardFile";

        private const string s_ResultsReportFilePathShortSwitch = "-r";
        private const string s_ResultsReportFilePathLongSwitch = "--resultsReportFile";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        /// <summary>
        /// Declares every option with its validators, runs the parser, and copies the parsed values
        /// into the m_ fields. Returns true only when parsing and validation both pass and the
        /// execute callback actually ran.
        /// </summary>
        private bool ParseCommandLine(string[] args)
        {
            // Write app and licensing details to std output
            if (!String.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                // The release date and licensing fingerprint are printed before any parsing. They
                // therefore appear even when the arguments are wrong or only help is requested.
                ProgressUpdater(String.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            ProgressUpdater(String.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));

            #region Command Arguement Descriptions

            // Initialise command line app
            var app = new CommandLineApplication();
            // When help is requested, the library prints usage and does not call the OnExecute
            // handler, so gotValues stays false and the method returns false.
            app.HelpOption();
            app.Name = Assembly.GetExecutingAssembly().GetName().Name;
            // The description shown in help embeds the assembly's informational version.
            app.Description = "Constellation Matcher Version: " + GarviTor.General.ConsoleApplications.ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // IsRequired's first argument disallows empty strings, but the option is still
            // mandatory. Each Accepts call adds its own validator and the value must pass both: an
            // allowed extension and an existing file. The extension pattern accepts all-lowercase
            // or all-uppercase forms only, so "points.csv" and "points.CSV" pass while
            // "points.Csv" fails.
            var groundTruthControlPointsFile = app.Option(
                String.Format("{0}|{1} <GroundTruthControlPointsFile>", s_GroundTruthControlPointsFileShortSwitch, s_GroundTruthControlPointsFileLongSwitch), 
                "The file containing the georeferenced control points.", 
                CommandOptionType.SingleValue)
                .IsRequired(false, errorMessage: "You must provide a ground truth control point file.")
                .Accepts(x => x.RegularExpression(".*\\.(txt|TXT|csv|CSV|gs-control|GS-CONTROL|gs-ref|GS-REF)$"))
                .Accepts(x => x.ExistingFile());

            // Detected points may only come from a .gs-ref file, which must already exist.
            var detectedControlPointsFile = app.Option(
                String.Format("{0}|{1} <DetectedControlPointsFile>", s_DetectedControlPointsFileShortSwitch, s_DetectedControlPointsFileLongSwitch),
                "The file containing the control points extracted from a scan.",
                CommandOptionType.SingleValue)
                .IsRequired(false, errorMessage:"You must provide a detected control point file.")
                .Accepts(x => x.RegularExpression(".*\\.(gs-ref|GS-REF)$"))
                .Accepts(x => x.ExistingFile());

            // Parsed as int and bounded to at least 3, so the later cast to uint cannot see a
            // negative value. When the option is absent, ParseCommandLine substitutes 4.
            var minimumControlPointsCount = app.Option<int>(
                String.Format("{0}|{1} <MinimumControlPointsCount>", s_MinimumControlPointsCountShortSwitch, s_MinimumControlPointsCountLongSwitch),
                "[OPTIONAL] The minimum number of control points (for both ground truth and detected control points) required for final constellation matching to be considered accurate (default value 4).",
                CommandOptionType.SingleValue)
                .Accepts(x => x.Range(3, Int32.MaxValue));

            // Accepted values run from 0.01 to 10 inclusive. When the option is absent, 0.1 is
            // used instead.
            var distanceDisparityMatchThreshold = app.Option<double>(
                String.Format("{0}|{1} <DistanceDisparityMatchThreshold>", s_DistanceDisparityMatchThresholdShortSwitch, s_DistanceDisparityMatchThresholdLongSwitch),
                "[OPTIONAL] The maximum error in two distance values allowed while still permitting a match between them (default 0.1, i.e., 10cm).",
                CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0.01, 10));

            // Set default value of -1 that indicates no maximum expected control points.
            var expectedControlPointsCount = app.Option<uint>(
                String.Format("{0}|{1} <ExpectedControlPointsCount>", s_ExpectedControlPointsCountShortSwitch, s_ExpectedControlPointsCountLongSwitch),
                "[OPTIONAL] The maximum number of control points expected in the first constellation matching (default null, i.e., no maximum specified).",
                CommandOptionType.SingleValue);

            // Output paths are checked with LegalFilePath rather than ExistingFile, because these
            // files are created by the processor.
            var transformFilePath = app.Option(
                    String.Format("{0}|{1} <TransformFilePath>", s_TransformFilePathShortSwitch, s_TransformFilePathLongSwitch),
                    "The output .json file containing the 4x4 transformation matrix from the detected control points to the georeferenced control points.",
                    CommandOptionType.SingleValue)
                    .IsRequired(false, errorMessage: "You must provide an output file path for the transform file.")
                    .Accepts(x => x.RegularExpression(".*\\.(json|JSON)$"))
                    .Accepts(x => x.LegalFilePath());

            // Optional. When omitted, an empty name is stored instead of null.
            var datasetName = app.Option(
                String.Format("{0}|{1} <DatasetName>", s_DatasetNameShortSwitch, s_DatasetNameLongSwitch),
                "[OPTIONAL] The name of the dataset whose detected control points are being aligned to the ground truth control points.",
                CommandOptionType.SingleValue);

            // Mandatory output path that must end in .gs-accuracy or .GS-ACCURACY.
            var surveyErrorFile = app.Option(
                String.Format("{0}|{1} <SurveyErrorFilePath>", s_SurveyErrorFileShortSwitch, s_SurveyErrorFileLongSwitch),
                "The output file containing the error between each pair of matched control points.",
                CommandOptionType.SingleValue)
                .IsRequired(false, errorMessage: "You must provide an output file path for the survey error file.")
                .Accepts(x => x.RegularExpression(".*\\.(gs-accuracy|GS-ACCURACY)$"))
                .Accepts(x => x.LegalFilePath());

            // Mandatory output path that must end in .gs-chart or .GS-CHART.
            var dashboardFile = app.Option(
                String.Format("{0}|{1} <DashboardFilePath>", s_DashboardFilePathShortSwitch, s_DashboardFilePathLongSwitch),
                "The output file containing the graphs/charts of control point error data, displayed in GarviTor Connect.",
                CommandOptionType.SingleValue)
                .IsRequired(false, errorMessage: "You must provide an output file path for the dashboard file.")
                .Accepts(x => x.RegularExpression(".*\\.(gs-chart|GS-CHART)$"))
                .Accepts(x => x.LegalFilePath());

            // Mandatory output path that must end in .txt or .TXT.
            var resultsReportFile = app.Option(
                String.Format("{0}|{1} <ResultsReportFilePath>", s_ResultsReportFilePathShortSwitch, s_ResultsReportFilePathLongSwitch),
                "The output file containing the transform from the detected control points to the georeferenced control points, as well as the error between these sets of points before and after alignment.",
                CommandOptionType.SingleValue)
                .IsRequired(false, errorMessage: "You must provide an output file path for the results report.")
                .Accepts(x => x.RegularExpression(".*\\.(txt|TXT)$"))
                .Accepts(x => x.LegalFilePath());

            // Optional. If given, it must name a directory that already exists.
            var trustedStorageFolder = app.Option(
                String.Format("{0}|{1} <TrustedStorageLocation>", s_TrustedStorageShortSwitch, s_TrustedStorageLongSwitch),
                "[FLEXERA ONLY] The location of the licensing trusted storage.",
                CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            #endregion // Command Arguement Descriptions
            
            // Set only inside the OnExecute handler. It distinguishes a real run from an Execute
            // call that returned 0 after printing help.
            bool gotValues = false;

            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // When validation fails, Execute reports the error itself and returns a non-zero
                // code, so the fields are left unassigned and the method falls through to return
                // false.
                if (app.Execute(args) == 0 && gotValues)
                {
                    m_GroundTruthControlPointsFile = groundTruthControlPointsFile.Value();
                    m_DetectedControlPointsFile = detectedControlPointsFile.Value();
                    // The int passed the range check (3 or more), so casting it to uint keeps its
                    // value. For example, "-m 5" stores 5, and no switch stores 4.
                    m_MinimumControlPointsCount = minimumControlPointsCount.HasValue() ? (uint)minimumControlPointsCount.ParsedValue : 4; // Default 4
                    m_DistanceDisparityMatchThreshold = distanceDisparityMatchThreshold.HasValue() ? distanceDisparityMatchThreshold.ParsedValue : 0.1;
                    // The absent case converts the int -1 to uint, which in the default unchecked
                    // context gives uint.MaxValue (4294967295). The nullable field therefore
                    // receives that value and not null. A supplied value passes through int and
                    // back to uint unchanged.
                    m_ExpectedControlPointsCount = (uint)(expectedControlPointsCount.HasValue() ? (int)expectedControlPointsCount.ParsedValue : (int)(-1));
                    m_TransformFilePath = transformFilePath.Value();
                    // Substitutes an empty string for a missing dataset name, so the processor
                    // never receives null here.
                    m_DatasetName = datasetName.HasValue() ? datasetName.Value() : "";
                    m_SurveyErrorFilePath = surveyErrorFile.Value();
                    m_DashboardFilePath = dashboardFile.Value();
                    m_ResultsReportFilePath = resultsReportFile.Value();
                    m_TrustedStorageFolder = trustedStorageFolder.Value();

                    return true;
                }
            }
            catch (Exception exception)
            {
                WriteToStdErr("Command Line argument error: " + exception.Message);
                return false;
            }
            return false;
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Forwards to the base-class overload, passing the build's release date as the date
            // the licence is checked against.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        #endregion // Command Line Arguements

        /// <summary>
        /// Builds the processor from the parsed fields and runs it immediately. The result and
        /// error message come straight from Process. WriteToStdOut is passed as the progress
        /// callback, so processor messages share this console's output.
        /// </summary>
        private bool ProcessData(out string errorMessage)
        {
            ConstellationMatcherProcessor constellationMatcher;
            return (constellationMatcher = new ConstellationMatcherProcessor(
                                              m_GroundTruthControlPointsFile, 
                                              m_DetectedControlPointsFile,
                                              m_MinimumControlPointsCount,
                                              m_DistanceDisparityMatchThreshold,
                                              m_ExpectedControlPointsCount,
                                              m_TransformFilePath, 
                                              m_DatasetName,
                                              m_SurveyErrorFilePath,
                                              m_DashboardFilePath,
                                              m_ResultsReportFilePath,
                                              WriteToStdOut)).Process(out errorMessage);
        }

        /// <summary>
        /// Filled by ParseCommandLine after a successful parse, then read by ProcessData. Before
        /// parsing they hold defaults (null, 0), which the processor must never receive.
        /// </summary>
        private string m_GroundTruthControlPointsFile;
        private string m_DetectedControlPointsFile;
        private uint m_MinimumControlPointsCount;
        private double m_DistanceDisparityMatchThreshold;
        /// <summary>
        /// ParseCommandLine always assigns a value here, using uint.MaxValue when no maximum was
        /// supplied.
        /// </summary>
        private uint? m_ExpectedControlPointsCount;
        private string m_TransformFilePath;
        private string m_DatasetName;
        private string m_SurveyErrorFilePath;
        private string m_DashboardFilePath;
        private string m_ResultsReportFilePath;
        private string m_TrustedStorageFolder;
    }
}
