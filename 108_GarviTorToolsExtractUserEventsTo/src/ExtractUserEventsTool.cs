/*
 * Runs a licensed command-line tool that turns the user events in a diagnostics file, together
 * with a trajectory file, into user event control point output in a directory. Main runs three
 * steps in a fixed order: parse the command line, check licensing, then process. ParseCommandLine
 * fills the m_ fields that ProcessData later passes to ExtractUserEventsProcessor, so processing
 * depends on a successful parse. The scanner type comes from a command-line switch, or else from
 * the .garvitor file, and decides whether mount details are kept. When no diagnostics path is
 * given, CheckForDiagnosticsFile finds or extracts one next to the .garvitor file.
 */
using System;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.ExtractUserEvents.Common;
using GarviTor.General;
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;
using System.IO;
using GarviTor.DataFiles.Files;
using GarviTor.DotGarviTorUtilities;
using GarviTor.Hardware.Mounts;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.FileHandling;
using GarviTor.Licensing;
using GarviTor.General.Extensions;

namespace GarviTor.Tools.ExtractUserEvents.Tool
{
    public class ExtractUserEventsTool : LicensedConsole
    {
        /// <summary>
        /// These switch constants are used only to build the McMaster option templates, in the form
        /// "short|long &lt;ValueName&gt;".
        /// </summary>
        private const string s_DiagnosticsFilePathShortSwitch = "-d";
        private const string s_DiagnosticsFilePathLongSwitch = "--diagnosticsFile";
        private const string s_TrajectoryFilePathShortSwitch = "-j";
        private const string s_TrajectoryFilePathLongSwitch = "--trajectoryFile";
        private const string s_DotGarvitorFileInShortSwitch = "-g";
        private const string s_DotGarvitorFileInLongSwitch = "--dotGarvitorIn";
        private const string s_OutputDirectoryPathShortSwitch = "-o";
        private const string s_OutputDirectoryPathLongSwitch = "--outputDirectory";
        private const string s_DatasetNameShortSwitch = "-k";
        private const string s_DatasetNameLongSwitch = "--datasetName";
        private string m_DiagnosticsFilePath;
        private string m_TrajectoryFilePath;
        private string m_DotGarvitorFileIn;
        private string m_OutputDirectoryPath;
        private string m_DatasetName;
        /// <summary>
        /// This starts as an instance so it can register its own options before parsing.
        /// ParseCommandLine sets it to null when no scanner type is known, and the processor then
        /// receives null.
        /// </summary>
        private MountDetails m_MountDetails = new MountDetails();

        public ExtractUserEventsTool() : base(new ExtractUserEventsInfo())
        {
        }

        private static void Main(string[] args)
        {
            var tool = new ExtractUserEventsTool();
            if (!tool.ParseCommandLine(args))
            {
                tool.ExitWithError(""); // no message needed since the command line parser will have already output a message indicating a failure
            }
            else
            {
                // Licensing is checked only after the command line parsed successfully, so bad
                // arguments fail before any licence work.
                string licensingError = "";
                if (!tool.CheckLicensing(out licensingError))
                {
                    tool.WriteToStdErr("Cannot process due to licensing issue: " + licensingError);
                    tool.ExitWithError("");
                    return;
                }
                tool.WriteToStdOut("Beginning processing...");
                string errorMessage;
                if (!tool.ProcessData(out errorMessage))
                {
                    tool.ExitWithError(errorMessage);
                }
                else
                {
                    tool.Exit("Processing complete.");
                }
            }
        }

        private bool ParseCommandLine(string[] args)
        {
            // This stays Unspecified unless the scanner type switch or the .garvitor file supplies
            // a type.
            ScannerType scannerType = ScannerType.Unspecified;
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            // The fingerprint is printed on every run before any options are defined, so it
            // appears even when parsing then fails or help is requested.
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));
            var app = new CommandLineApplication();
            app.HelpOption();

            // The Accepts validators require the value to match the trajectory extension pattern
            // and to name an existing file. A failed check makes Execute return a nonzero code,
            // and ParseCommandLine then returns false.
            var trajectoryFilePathArg = app.Option(
                 string.Format("{0}|{1} <TrajectoryFile>", s_TrajectoryFilePathShortSwitch, s_TrajectoryFilePathLongSwitch),
                 string.Format("The ZEB trajectory file."),
                 CommandOptionType.SingleValue)
                    .IsRequired(false, "You must provide a trajectory file.")
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                    .Accepts(x => x.ExistingFile());
            
            var outputDirectoryArg = app.Option(
                string.Format("{0}|{1} <OutputDirectory>", s_OutputDirectoryPathShortSwitch, s_OutputDirectoryPathLongSwitch),
                "The directory to write the user event control points into.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide an output folder.");

            // One of this option or the .garvitor option is required. That check is made after
            // parsing, by CheckForDiagnosticsFile, not by the parser.
            var diagnosticsFileArg = app.Option(
                    string.Format("{0}|{1} <DiagnosticsFile>", s_DiagnosticsFilePathShortSwitch, s_DiagnosticsFilePathLongSwitch),
                    "[Optional] The diagnostics file containing user events. " +
                        $"Either this or the .{FileTypeUtilities.DotGarviTorFileExtension} file must be supplied.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TextFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            var dotGarvitorFileInArg = app.Option(
                    string.Format("{0}|{1} <DotGarvitorFileIn>", s_DotGarvitorFileInShortSwitch, s_DotGarvitorFileInLongSwitch),
                    "[Optional]: The .garvitor data file. Either this or the diagnostics file must be supplied.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.DotGarviTorFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // The mount options must be registered on the same app before Execute, or their
            // switches would be rejected as unknown.
            m_MountDetails.ConfigureCommandLineOptions(app);

            var datasetNameArg = app.Option(
                string.Format("{0}|{1} <DatasetName>", s_DatasetNameShortSwitch, s_DatasetNameLongSwitch),
                "[Optional] The name to prepend to the output user event control point file.", CommandOptionType.SingleValue);

            // OnExecute runs only when parsing and validation succeed. A help request is handled
            // inside Execute without running it, so gotValues stays false and the method returns
            // false.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });
            try
            {
                if (app.Execute(args) != 0 || !gotValues)
                {
                    return false; // NOTE: help gets output automatically as part of 'app.Execute'
                }
                m_TrajectoryFilePath = trajectoryFilePathArg.Value();
                m_OutputDirectoryPath = outputDirectoryArg.HasValue() ? outputDirectoryArg.Value() : Path.GetDirectoryName(m_DiagnosticsFilePath);
                m_DotGarvitorFileIn = dotGarvitorFileInArg.Value();
                // A type given on the command line is written into scannerType through ref, and
                // the .garvitor file is then not read.
                if (!m_MountDetails.IsScannerTypeOnCommandLine(ref scannerType))
                {
                    string ignore = null;
                    // The scanner type switch takes precedence. The .garvitor file is read only
                    // when no type was given on the command line, and the ignored out value is its
                    // error text.
                    if (!string.IsNullOrEmpty(m_DotGarvitorFileIn) && DGSReader.GetScannerType(m_DotGarvitorFileIn, out scannerType, out ignore))
                    {
                        WriteToStdOut($"Scanner type from .garvitor file is {scannerType.Description()}.");
                    }
                }
                // With no known type, mount details are dropped entirely rather than parsed
                // against an unspecified scanner.
                if (scannerType == ScannerType.Unspecified)
                {
                    m_MountDetails = null;
                }
                else
                {
                    // A scanner type without user events calls Exit with a message instead of
                    // returning false.
                    if (!scannerType.HasUserEvents())
                    {
                        Exit("This scanner type does not have user events.");
                    }
                    // Mount options can only be interpreted once the scanner type is fixed, which
                    // is why this comes after type detection.
                    m_MountDetails.ParseCommandLineOptions(scannerType);
                }
                // This value is read after the scanner type step because CheckForDiagnosticsFile
                // uses both it and m_DotGarvitorFileIn to decide where the diagnostics file comes
                // from.
                m_DiagnosticsFilePath = diagnosticsFileArg.Value();
                if (!CheckForDiagnosticsFile(out string message))
                {
                    WriteToStdErr(message);
                    return false;
                }
                // The output folder falls back to the diagnostics file's folder. That file may
                // have been found next to, or extracted beside, the .garvitor file, so the points
                // then land there.
                if (!outputDirectoryArg.HasValue())
                {
                    m_OutputDirectoryPath = Path.GetDirectoryName(m_DiagnosticsFilePath);
                }
                // The dataset name is an empty string, never null, when the switch is absent.
                m_DatasetName = datasetNameArg.HasValue() ? datasetNameArg.Value() : "";
                return true;
            }
            catch (Exception e)
            {
                // Any exception thrown by Execute or by the steps after it becomes a single error
                // line and a false return, so Main exits with an error.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Resolves the diagnostics path in this order: the explicit switch, then a single
        /// default-named file beside the .garvitor file, then extraction from the archive into that
        /// same folder. It returns false with a message when none of these yields a file.
        /// </summary>
        private bool CheckForDiagnosticsFile(out string errorMessage)
        {
            errorMessage = "";
            if (!string.IsNullOrEmpty(m_DiagnosticsFilePath))
            {
                return true;
            }
            if (string.IsNullOrEmpty(m_DotGarvitorFileIn))
            {
                errorMessage = "A diagnostics file or a .garvitor file must be provided.";
                return false;
            }
            // Try to find a diagnostics file.
            try
            {
                // The default file name is used as the search pattern in the .garvitor file's
                // folder. Exactly one match is accepted. Zero or several matches, or a thrown
                // exception, fall through to extraction.
                string[] files = Directory.GetFiles(Path.GetDirectoryName(m_DotGarvitorFileIn), DiagnosticsFile.DefaultName);
                if (files.Length == 1)
                {
                    m_DiagnosticsFilePath = files[0];
                    WriteToStdOut("Diagnostics file found.");
                    return true;
                }
            }
            catch
            {
                // Must not have access to file system. Carry on to .dotgarvitor.
            }
            // Try to extract one from the .garvitor file.
            var handler = ArchiveHandler.CreateArchiveCaller(out var nonExceptionExtractError);
            // The error text from creating the archive caller is not reported; a null handler
            // yields only the generic message.
            if (handler == null)
            {
                errorMessage = "Cannot extract diagnostics file from .garvitor file.";
                return false;
            }
            // Write out a diagnostics file.
            string diagPath = Path.Combine(Path.GetDirectoryName(m_DotGarvitorFileIn), DiagnosticsFile.DefaultName);
            bool fileExtracted = false;
            // There are two distinct outcomes here. A false return means the extraction call
            // failed. A true return with fileExtracted false means the call worked but produced no
            // file, which is handled below.
            if (!handler.ExtractDiagnosticsFile(m_DotGarvitorFileIn, diagPath, out fileExtracted, out nonExceptionExtractError))
            {
                errorMessage = "Cannot extract diagnostics file from .garvitor file.";
                return false;
            }
            // Only a file that was actually written becomes the diagnostics path. Otherwise the
            // method reports that none is available.
            if (fileExtracted)
            {
                m_DiagnosticsFilePath = diagPath;
                WriteToStdOut("Diagnostics file extracted from .garvitor file.");
                return true;
            }
            errorMessage = "No diagnostics file available.";
            return false;
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // The release date shown at start-up is the value handed to the base licence check.
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // All resolved settings are passed in at once, and WriteToStdOut is the progress
            // callback. m_MountDetails may be null here when no scanner type was found.
            var processor = new ExtractUserEventsProcessor(m_DiagnosticsFilePath, m_TrajectoryFilePath, m_MountDetails, m_OutputDirectoryPath,
                m_DatasetName, WriteToStdOut);
            return processor.Process(out errorMessage);
        }
    }
}
