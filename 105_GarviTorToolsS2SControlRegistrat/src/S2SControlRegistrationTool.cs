/*
 * Runs a scan-to-scan control point registration from the command line. It adds comparison-scan
 * options on top of the reference-scan options that RegistrationToolBase declares.
 * ParseCommandLine copies the option values into string fields, and ProcessData passes those
 * fields to a ScanToScanControlPointRegistration. The option objects are created in the configure
 * overrides and are dereferenced in ParseCommandLine, so configuration must happen before parsing,
 * and parsing before ProcessData.
 */
using System;
using GarviTor.General.ConsoleApplications;
using GarviTor.Hardware.Mounts;
using GarviTor.Tools.RefControlReg.Common;
using GarviTor.Tools.Registration.ToolCommon;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.S2SControlRegistration.Tool
{
    /// <summary>
    /// Adds a comparison scan to the registration. The reference scan's trajectory, diagnostics,
    /// .garvitor file, mount details, threshold and output paths come from the base class fields.
    /// </summary>
    public class S2SControlRegistrationTool : RegistrationToolBase
    {
        /// <summary>
        /// Each short and long pair is joined with a "|" into one option template, for example
        /// "-p|--compPointcloudIn &lt;CompPointCloudFileIn&gt;".
        /// </summary>
        private const string s_ComparisonPointCloudFileShortSwitch = "-p";
        private const string s_ComparisonPointCloudFileLongSwitch = "--compPointcloudIn";
        private const string s_ComparisonZebTrajectoryFileShortSwitch = "-k";
        private const string s_ComparisonZebTrajectoryFileLongSwitch = "--compZebTrajIn";
        private const string s_ComparisonDiagnosticsFileShortSwitch = "-m";
        private const string s_ComparisonDiagnosticsFileLongSwitch = "--compDiagnosticsIn";
        private const string s_ComparisonUserEventStaticsFileShortSwitch = "-v";
        private const string s_ComparisonUserEventStaticsFileLongSwitch = "--compUserEventStaticsIn";
        private const string s_ControlPointFileOutShortSwitch = "-c";
        private const string s_ControlPointFileOutLongSwitch = "--controlPointsOut";
        private const string s_ComparisonDotGarvitorFileInShortSwitch = "-cg";
        private const string s_ComparisonDotGarvitorFileInLongSwitch = "--compDotGarvitorIn";

        /// <summary>
        /// These stay null until the configure overrides assign them, and ParseCommandLine calls
        /// HasValue and Value on them.
        /// </summary>
        private CommandOption m_ComparisonPointCloudFileOption;
        private CommandOption m_ComparisonZebTrajFileOption;
        private CommandOption m_ComparisonDiagnosticsFileOption;
        private CommandOption m_ComparisonUserEventStaticsFileOption;
        private CommandOption m_ControlPointFileOutOption;
        private CommandOption m_ComparisonDotGarvitorFileOption;

        /// <summary>
        /// These are filled only in ParseCommandLine and read only in ProcessData.
        /// </summary>
        private string m_ComparisonPointCloudFile;
        private string m_ComparisonZebTrajectoryFile;
        private string m_ComparisonDiagnosticsFilePath;
        private string m_ComparisonDotGarvitorFileIn;
        private string m_ControlPointFileOut;

        /// <summary>
        /// This is created at construction so ConfigureOptionalCommonCommandLineParser can register
        /// its options before parsing. CheckScannerTypeAndParseMountDetails then fills it during
        /// parsing.
        /// </summary>
        private MountDetails m_ComparisonMountDetails = new MountDetails();

        /// <summary>
        /// Builds a tool instance and hands the raw arguments to the base class's RunCommandLine.
        /// </summary>
        private static void Main(string[] args)
        {
            new S2SControlRegistrationTool().RunCommandLine(args);
        }

        /// <summary>
        /// The parameters are ignored here. The base call below always receives fixed
        /// reference-scan labels and prefixes.
        /// </summary>
        protected override void ConfigureRequiredCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "", string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // Both Accepts validators must pass. The value has to match the trajectory extension
            // pattern and also name a file that already exists.
            m_ComparisonZebTrajFileOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <CompZEBTrajFileIn>", s_ComparisonZebTrajectoryFileShortSwitch, s_ComparisonZebTrajectoryFileLongSwitch),
                    "The comparison scan trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a comparison scan trajectory file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            m_ComparisonPointCloudFileOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <CompPointCloudFileIn>", s_ComparisonPointCloudFileShortSwitch, s_ComparisonPointCloudFileLongSwitch),
                    "The comparison point cloud file to process.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a comparison point cloud file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // The reference-scan prefixes ("Ref", "ref", "r") are passed so the base options are
            // labelled for the reference scan.
            base.ConfigureRequiredCommonCommandLineParser("reference scan", "Ref", "ref", "r");
        }

        protected override void ConfigureOptionalCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "", string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            m_ComparisonDiagnosticsFileOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <CompDiagnosticsFileIn>", s_ComparisonDiagnosticsFileShortSwitch, s_ComparisonDiagnosticsFileLongSwitch),
                    "[Optional]: The comparison diagnostics file containing the user events.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TextFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // This option is still declared so the parser accepts it. ParseCommandLine rejects it
            // unless a diagnostics file is also given, and its value is never read.
            m_ComparisonUserEventStaticsFileOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <CompUserEventStaticsFileIn>", s_ComparisonUserEventStaticsFileShortSwitch, s_ComparisonUserEventStaticsFileLongSwitch),
                    "*Obsolete*: The comparison user event static points file. Please supply the diagnostics file to use user events.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // Unlike the input options, this only needs a legal path, because the file is an
            // output and need not exist yet.
            m_ControlPointFileOutOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <ControlPointFileOut>", s_ControlPointFileOutShortSwitch, s_ControlPointFileOutLongSwitch),
                    "[Optional]: The control point output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            // The pattern accepts only an all-lowercase or all-uppercase extension.
            // "scan.garvitor" passes, while "scan.Garvitor" is rejected.
            m_ComparisonDotGarvitorFileOption = m_CommandLineParser
                .Option(string.Format("{0}|{1} <CompDotGarvitorFileIn>", s_ComparisonDotGarvitorFileInShortSwitch, s_ComparisonDotGarvitorFileInLongSwitch),
                    "[Optional]: The comparison scan .garvitor data file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(garvitor|GARVITOR)$"))
                .Accepts(x => x.ExistingFile());

            // Registers the comparison scan's mount options with "comparison scan", "Comp", "comp"
            // and "c" labels. The base call below uses the reference-scan labels.
            m_ComparisonMountDetails.ConfigureCommandLineOptions(m_CommandLineParser, "comparison scan", "Comp", "comp", "c");

            base.ConfigureOptionalCommonCommandLineParser("reference scan", "Ref", "ref", "r");
        }

        /// <summary>
        /// Returns false when the base parse fails, when only the obsolete static-points file is
        /// supplied, or when any step throws. Otherwise it returns true with the fields filled.
        /// </summary>
        protected override bool ParseCommandLine(string[] args)
        {
            try
            {
                if (!base.ParseCommandLine(args))
                {
                    return false;
                }

                // If both the static-points file and the diagnostics file are given, this check
                // passes and the static-points file is ignored.
                if (m_ComparisonUserEventStaticsFileOption.HasValue() && !m_ComparisonDiagnosticsFileOption.HasValue())
                {
                    // The message starts with the extension pattern itself, not with a file name.
                    WriteToStdErr(ConsoleUtilites.GSRefFileExtensionRegex + " files no longer supported. Supply the diagnostics file to use user events over trajectory stationary points.");
                    return false;
                }

                // Value() returns null for options not supplied, so the optional paths
                // (diagnostics, control point output, .garvitor) may be null when passed to the
                // registration.
                m_ComparisonPointCloudFile = m_ComparisonPointCloudFileOption.Value();
                m_ComparisonZebTrajectoryFile = m_ComparisonZebTrajFileOption.Value();
                m_ComparisonDiagnosticsFilePath = m_ComparisonDiagnosticsFileOption.Value();
                m_ControlPointFileOut = m_ControlPointFileOutOption.Value();
                m_ComparisonDotGarvitorFileIn = m_ComparisonDotGarvitorFileOption.Value();

                // Runs after the comparison .garvitor path is read, because the mount details are
                // checked against it. When that option is absent the path is null. Any exception
                // thrown here is reported by the catch below as a command line error and parsing
                // returns false.
                CheckScannerTypeAndParseMountDetails(m_ComparisonMountDetails, m_ComparisonDotGarvitorFileIn);
            }
            catch (Exception ex)
            {
                // Only the exception message is printed, prefixed so the user sees it as an
                // argument problem.
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }

            return true;
        }

        protected override bool ProcessData(out string errorMessage)
        {
            // The reference trajectory, diagnostics, .garvitor file and mount details come from
            // the base class fields; the comparison ones come from this class. Each argument pair
            // keeps reference before comparison, and the order must match the constructor's
            // parameters.
            ControlPointRegistration registration = new ScanToScanControlPointRegistration(
                m_ComparisonPointCloudFile, m_ZebTrajectoryFile, m_ComparisonZebTrajectoryFile,
                m_RegisteredPointcloudFilePath, m_DiagnosticsFilePath, m_ComparisonDiagnosticsFilePath,
                m_DotGarvitorFileIn, m_ComparisonDotGarvitorFileIn, m_MountDetails, m_ComparisonMountDetails,
                m_MatchThreshold, m_ControlPointFileOut, ProgressUpdater, m_RegisteredTrajectoryFilePath, "");

            // The result and error message from Register are returned unchanged for the base class
            // to act on.
            return registration.Register(out errorMessage);
        }
    }
}
