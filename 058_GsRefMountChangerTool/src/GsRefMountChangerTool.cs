/*
 * Rewrites the mount details stored in a GS-Ref data file from the command line, subject to a
 * licence check. Main runs a fixed sequence: parse the command line, check licensing, then
 * process, and it exits with an error at the first step that fails. Parsing fills the input path,
 * output path and mount details fields, and ProcessData later hands them to GsRefHandlerProcessor.
 * ProcessData therefore depends on ParseCommandLine having succeeded first.
 */
using System;
using System.Reflection;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.DataFiles;
using GarviTor.General.FileHandling;
using GarviTor.General.ConsoleApplications;
using GarviTor.Hardware.Mounts;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Types;
using GsRefMountChanger.Common;

namespace GsRefMountChanger.Tool
{
    public class GsRefMountChangerTool : LicensedConsole
    {
        #region Command Switch Constants
        private const string s_GsRefFilePathInShortSwitch = "-i";
        private const string s_GsRefFilePathInLongSwitch = "--gsRefFileIn";

        private const string s_GsRefFilePathOutShortSwitch = "-o";
        private const string s_GsRefFilePathOutLongSwitch = "--gsRefFileOut";
        #endregion

        #region Member Variables
        private string                  m_GsRefFileInPath;
        private string                  m_GsRefFileOutPath;
        /// <summary>
        /// One instance serves the whole run: it registers its own options during parsing, is then
        /// completed using the scanner type read from the input file, and is passed to the
        /// processor.
        /// </summary>
        private MountDetails            m_MountDetails = new MountDetails();
        #endregion

        #region Constructor
        public GsRefMountChangerTool() : base(new GsRefHandlerInfo())
        {
        }
        #endregion

        #region Main
        private static void Main(string[] args)
        {
            GsRefMountChangerTool     handler = new GsRefMountChangerTool();

            // Parsing writes its own messages to stderr for caught exceptions and input-file read
            // errors before returning false.
            if (!handler.ParseCommandLine(args)) {
                handler.ExitWithError("");
                return;
            }

            string                    licensingError = "";
            if (!handler.CheckLicensing(out licensingError)) {
                handler.WriteToStdErr($"Cannot process due to licensing issue: {licensingError}");
                handler.ExitWithError("");
                return;
            }

            handler.WriteToStdOut("Beginning processing...");

            // The licensing error variable is reused here to carry the processing error message
            // into ExitWithError.
            if (!handler.ProcessData(out licensingError)) {
                handler.ExitWithError(licensingError);
                return;
            }

            handler.Exit("Processing complete.");
        }
        #endregion

        #region Command Line Processing
        private bool ParseCommandLine(string[] args)
        {
            if (!String.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            var commandLineApplication = new CommandLineApplication();
            commandLineApplication.HelpOption();
            commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
            commandLineApplication.Description = $"GS-Ref File Handler Version: {ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly())}";

            // IsRequired(false, ...) makes the input option mandatory and rejects empty values;
            // the validators also demand the GS-Ref extension and an existing file.
            var gsRefFileInArg = commandLineApplication.Option(
                $"{s_GsRefFilePathInShortSwitch}|{s_GsRefFilePathInLongSwitch} <GsRefFileIn>",
                $"The .{FileTypeUtilities.GsRefFileExtension} data file to convert.",
                CommandOptionType.SingleValue)
                .IsRequired(false, $"You must provide an input {FileTypeUtilities.GsRefFileExtension} file.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            m_MountDetails.ConfigureCommandLineOptions(commandLineApplication);

            // This option is not required, so when it is absent Value() yields null and that null
            // becomes the output path passed to the processor.
            var gsRefFileOutArg = commandLineApplication.Option(
                $"{s_GsRefFilePathOutShortSwitch}|{s_GsRefFilePathOutLongSwitch} <GsRefFileOut>",
                $"[Optional]: The converted .{FileTypeUtilities.GsRefFileExtension} data file to create. Default is to overwrite input file.",
                CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            bool            gotValues = false;

            // The callback runs only when parsing and validation succeed. The flag lets a run that
            // ends without invoking it, such as showing help, count as failure even though Execute
            // returns 0.
            commandLineApplication.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try {
                if ((commandLineApplication.Execute(args) != 0) || !gotValues)
                    return false;

                m_GsRefFileInPath = gsRefFileInArg.Value();

                // see if the input data uses mount details. If not, bail
                if (!GarviTor.DataFiles.DataFileUtilities.GsRefFileUtilities.CheckMountChangeSuitability(m_GsRefFileInPath, out bool usesMount, out ScannerType scannerType, out string errMsg)) {
                    WriteToStdErr($"Error reading from input file: {errMsg}");
                    return false;
                }

                // With no mount data, Exit is called with a message and the method still reports
                // success.
                if (!usesMount)  {
                    Exit("Data in input file does not use mount details.");
                    return true;
                }

                // Mount options can only be interpreted once the scanner type is known, so this
                // step must follow the input-file check above.
                m_MountDetails.ParseCommandLineOptions(scannerType);

                m_GsRefFileOutPath = gsRefFileOutArg.Value();
                return true;
            } catch (Exception exc) {
                WriteToStdErr("Command Line argument error: " + exc.Message);
                return false;
            }
        }
        #endregion

        #region Licensing
        private bool CheckLicensing(out string errorMessage)
        {
            // Delegates to the base class's check, supplying the release date.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }
        #endregion

        #region Process Method
        private bool ProcessData(out string errorMessage)
        {
            // Built entirely from the fields set during command-line parsing.
            var   mountChanger = new GsRefHandlerProcessor(m_GsRefFileInPath, m_MountDetails, m_GsRefFileOutPath);
            return mountChanger.Process(out errorMessage);
        }
        #endregion
    }
}
