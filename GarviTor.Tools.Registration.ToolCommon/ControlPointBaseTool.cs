/*
 * Builds and runs the command line of a tool that works on one scan's control points.
 * RunCommandLine drives a fixed order: the virtual Configure methods create the options on the
 * shared parser, ParseCommandLine runs the parser and copies option values into the protected
 * fields that a subclass's ProcessData reads, and the licence is checked between parsing and
 * processing. Switch names are built from constants plus optional prefixes, so a subclass can
 * register the same set of options again for a second scan under other switches. Mount details
 * share the parser and are configured and parsed along with the scan's options.
 */
using System;
using System.Reflection;
using GarviTor.DotGarviTorUtilities;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Extensions;
using GarviTor.Hardware.Mounts;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.RefControlReg.Common;
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.Registration.ToolCommon
{
    /// <summary>
    /// Command line of the tools that take the control points of one scan: its trajectory,
    /// diagnostics and .garvitor files and its mount details. RunCommandLine configures the options
    /// (required, then optional), parses them, checks the licence and then calls ProcessData.
    /// </summary>
    public abstract class ControlPointBaseTool : LicensedConsole
    {
        /// <summary>
        /// Short and long names are kept without dashes or prefix; ShortSwitch and LongSwitch add
        /// both, so these options can be repeated for each scan.
        /// </summary>
        private const string s_ZebTrajectoryFileShortSwitch = "j";
        private const string s_ZebTrajectoryFileLongSwitch = "ZebTrajIn";
        private const string s_DiagnosticsFileShortSwitch = "di";
        private const string s_DiagnosticsFileLongSwitch = "DiagnosticsFileIn";
        private const string s_DotGarvitorFileShortSwitch = "g";
        private const string s_DotGarvitorFileLongSwitch = "DotGarvitorIn";
        /// <summary>
        /// These keep their dashes and are never prefixed, so a single licensing storage option
        /// serves the whole tool.
        /// </summary>
        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        /// <summary>
        /// Shared with subclasses, which add their own options to this same parser before parsing.
        /// </summary>
        protected readonly CommandLineApplication m_CommandLineParser;

        /// <summary>
        /// These stay null until the matching Configure method runs, and ParseCommandLine
        /// dereferences them, so configuring must come first.
        /// </summary>
        private CommandOption m_ZebTrajectoryFileOption;
        private CommandOption m_DiagnosticsFileOption;
        private CommandOption m_DotGarvitorFileOption;
        private CommandOption m_TrustedStorageFolderOption;

        /// <summary>
        /// Filled by ParseCommandLine; each stays null when its option was not given.
        /// </summary>
        protected string m_ZebTrajectoryFile;
        protected string m_DiagnosticsFilePath;
        protected string m_DotGarvitorFileIn;
        protected string m_TrustedStorageFolder;
        /// <summary>
        /// Configured and parsed through the same parser as the options above.
        /// </summary>
        protected MountDetails m_MountDetails = new MountDetails();

        protected ControlPointBaseTool() : base(new RefControlRegistrationToolInfo())
        {
            // GetEntryAssembly returns null when there is no managed entry point, hence the
            // fallback; the name and informational version appear in the help text.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            m_CommandLineParser = new CommandLineApplication
            {
                Name = assembly.GetName().Name,
                Description = $"Version: {ConsoleUtilites.TryGetInformationalVersion(assembly)}"
            };
            // Adds the standard help switches; asking for help makes Execute show the help without
            // running the OnExecute handler, which ParseCommandLine detects.
            m_CommandLineParser.HelpOption();
        }

        /// <summary>
        /// The scan's trajectory (required). The prefixes tell the options of one scan from
        /// another's: e.g. "reference scan", "Ref", "ref", "r" give -rj|--refZebTrajIn.
        /// </summary>
        protected virtual void ConfigureRequiredCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "", string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // With no prefixes this gives -j|--zebTrajIn <ZEBTrajFileIn>; the extension pattern
            // and the file's existence are both checked while parsing.
            m_ZebTrajectoryFileOption = m_CommandLineParser.Option($"{ShortSwitch(shortSwitchPrefix, s_ZebTrajectoryFileShortSwitch)}|{LongSwitch(longSwitchPrefix, s_ZebTrajectoryFileLongSwitch)} <{parameterPrefix}ZEBTrajFileIn>",
                    $"The {Describe(systemDescription)}trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(errorMessage: $"You must provide a {Describe(systemDescription)}trajectory file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());
        }

        /// <summary>
        /// The scan's diagnostics and .garvitor files and mount details, with the same prefixes,
        /// and the licensing trusted storage.
        /// </summary>
        protected virtual void ConfigureOptionalCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "", string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // Optional, but when given the file must match the text extension pattern and exist.
            m_DiagnosticsFileOption = m_CommandLineParser.Option($"{ShortSwitch(shortSwitchPrefix, s_DiagnosticsFileShortSwitch)}|{LongSwitch(longSwitchPrefix, s_DiagnosticsFileLongSwitch)} <{parameterPrefix}DiagnosticsFileIn>",
                    $"[Optional]: The {Describe(systemDescription)}diagnostics file containing the user events.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TextFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            m_DotGarvitorFileOption = m_CommandLineParser.Option($"{ShortSwitch(shortSwitchPrefix, s_DotGarvitorFileShortSwitch)}|{LongSwitch(longSwitchPrefix, s_DotGarvitorFileLongSwitch)} <{parameterPrefix}DotGarvitorFileIn>",
                    $"[Optional]: The {Describe(systemDescription)}.garvitor data file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.DotGarviTorFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // Without a short prefix the mount details register their own default switches; with
            // one, they get the same prefixes as the scan's other options.
            if (string.IsNullOrEmpty(shortSwitchPrefix))
            {
                m_MountDetails.ConfigureCommandLineOptions(m_CommandLineParser);
            }
            else
            {
                m_MountDetails.ConfigureCommandLineOptions(m_CommandLineParser, systemDescription, parameterPrefix, longSwitchPrefix, shortSwitchPrefix);
            }

            // Fixed switches, not built from the prefixes; the folder must already exist.
            m_TrustedStorageFolderOption = m_CommandLineParser.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                    "[Optional]: The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());
        }

        /// <summary>
        /// False when the arguments are refused (the parser has said why) or only help was asked
        /// for; otherwise the scan's values are read and its mount details parsed.
        /// </summary>
        protected virtual bool ParseCommandLine(string[] args)
        {
            // Set only by the execute handler, which the parser runs after every option has
            // validated; it stays false when help was shown.
            bool gotValues = false;
            m_CommandLineParser.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // A non-zero result means validation failed and the parser has already reported
                // it; zero with gotValues still false means help was shown.
                if (m_CommandLineParser.Execute(args) != 0 || !gotValues)
                {
                    return false;
                }

                // Value() returns the text given, or null for an optional option that is absent.
                m_ZebTrajectoryFile = m_ZebTrajectoryFileOption.Value();
                m_DiagnosticsFilePath = m_DiagnosticsFileOption.Value();
                m_DotGarvitorFileIn = m_DotGarvitorFileOption.Value();
                m_TrustedStorageFolder = m_TrustedStorageFolderOption.Value();

                // Uses the .garvitor path assigned just above, so it must follow those
                // assignments.
                CheckScannerTypeAndParseMountDetails(m_MountDetails, m_DotGarvitorFileIn);
            }
            catch (Exception ex)
            {
                // Parse exceptions, such as unknown switches, and failures in mount detail parsing
                // are reported here instead of leaving the method.
                WriteToStdErr($"Command Line argument error: {ex.Message}");
                return false;
            }

            return true;
        }

        protected abstract bool ProcessData(out string errorMessage);

        public void RunCommandLine(string[] args)
        {
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            // No prefixes are passed, so a tool run this way has one scan with the unprefixed
            // switches; subclass overrides are reached through these virtual calls.
            ConfigureRequiredCommonCommandLineParser();
            ConfigureOptionalCommonCommandLineParser();

            if (!ParseCommandLine(args))
            {
                // The parser has already reported the failure.
                ExitWithError("");
                return;
            }

            // The licence is checked only after parsing succeeds, so help requests and bad
            // arguments exit without a licence check.
            if (!CheckLicensing(AppLicensingProperties.ReleaseDate, out string errorMessage))
            {
                WriteToStdErr($"Cannot process due to licensing issue: {errorMessage}");
                ExitWithError("");
                return;
            }

            WriteToStdOut("Starting processing...");

            // ProcessData runs in the subclass on the fields filled by ParseCommandLine, and its
            // message becomes the exit error.
            if (!ProcessData(out errorMessage))
            {
                ExitWithError(errorMessage);
                return;
            }

            Exit("Processing complete.");
        }

        /// <summary>
        /// The scanner type given on the command line wins; otherwise it is read from the
        /// .garvitor file when there is one. The mount details are then parsed for that type.
        /// </summary>
        protected void CheckScannerTypeAndParseMountDetails(MountDetails mountDetails, string dotGarvitorFile)
        {
            // Starts from the mount details' current type, which is kept when neither the command
            // line nor the file supplies one.
            ScannerType scannerType = mountDetails.ScannerType;
            // Short-circuit order: the .garvitor file is read only when the command line gives no
            // scanner type and a path was given.
            if (!mountDetails.IsScannerTypeOnCommandLine(ref scannerType) &&
                !string.IsNullOrEmpty(dotGarvitorFile) &&
                DGSReader.GetScannerType(dotGarvitorFile, out var typeInFile, out _))
            {
                scannerType = typeInFile;
                WriteToStdOut($"Scanner type from .garvitor file is {scannerType.Description()}.");
            }
            mountDetails.ParseCommandLineOptions(scannerType);
        }

        private static string ShortSwitch(string prefix, string name) => $"-{prefix}{name}";

        /// <summary>
        /// Unprefixed long switches start lower case, so ZebTrajIn becomes --zebTrajIn, while the
        /// prefix ref gives --refZebTrajIn.
        /// </summary>
        private static string LongSwitch(string prefix, string name) =>
            string.IsNullOrEmpty(prefix) ? $"--{char.ToLowerInvariant(name[0])}{name.Substring(1)}" : $"--{prefix}{name}";

        /// <summary>
        /// Appends a space so the description reads inside sentences: "reference scan" gives "The
        /// reference scan trajectory file.", and an empty description gives "The trajectory file."
        /// </summary>
        private static string Describe(string systemDescription) =>
            string.IsNullOrEmpty(systemDescription) ? "" : systemDescription + " ";
    }
}
