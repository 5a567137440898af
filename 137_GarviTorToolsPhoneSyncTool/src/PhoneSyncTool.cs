/*
 * Runs a console tool that reads command-line paths for a ZEB trajectory file, a phone gyro CSV
 * file and image folders, checks the licence, then hands those paths to PhoneScannerSync to
 * synchronise the images and write label positions. Main is the only entry point and calls its
 * steps in a fixed order: parse the command line, check licensing, then process. Each step returns
 * false to stop the run, so later steps never see unparsed fields or an unlicensed state.
 */
using System;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.PhoneSync.Common;
using GarviTor.General.ConsoleApplications;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.PhoneSync.Tool
{
    /// <summary>
    /// Inherits output, exit and licensing helpers from LicensedConsole; the tool-specific
    /// information object is supplied through the constructor.
    /// </summary>
    public class PhoneSyncTool : LicensedConsole
    {
        #region Command Line Switches
        /// <summary>
        /// Each option pairs a short and a long switch, joined with a pipe when the options are
        /// registered in ParseCommandLine.
        /// </summary>
        private const string s_ZebTrajectoryFileShortSwitch = "-j";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_GyroFileInShortSwitch = "-g";
        private const string s_GyroFileInLongSwitch = "--gyroDataIn";

        private const string s_ImageFolderInShortSwitch = "-i";
        private const string s_ImageFolderInLongSwitch = "--imageFolderIn";

        private const string s_ImageFolderOutShortSwitch = "-o";
        private const string s_ImageFolderOutLongSwitch = "--imageFolderOut";

        private const string s_LabelPositionsFileOutShortSwitch = "-l";
        private const string s_LabelPositionsFileOutLongSwitch = "--labelPositionsOut";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";
        #endregion Command Line Switches
        
        #region Fields
        /// <summary>
        /// These fields are filled only after a successful parse, and ProcessData reads them.
        /// </summary>
        private string m_ZebTrajectoryFileIn;
        private string m_GyroFileIn;
        private string m_ImageFolderIn;
        private string m_ImageFolderOut;
        private string m_LabelPositionsFileOut;
        private string m_TrustedStorageFolder;
        #endregion Fields

        #region Constructors
        public PhoneSyncTool() : base(new PhoneSyncToolInfo())
        {}
        #endregion Constructors

        #region Main Algorithm
        /// <summary>
        /// Parse failures exit with an empty message because the parser or the catch block has
        /// already reported the problem.
        /// </summary>
        private static void Main(string[] args)
        {
            var phoneSyncTool = new PhoneSyncTool();

            if (!phoneSyncTool.ParseCommandLine(args))
            {
                phoneSyncTool.ExitWithError("");

                return;
            }

            string errorMessage = "";

            // The licence is checked after parsing, so the binary version and fingerprint lines
            // are printed even when licensing fails.
            if (!phoneSyncTool.CheckLicensing(out errorMessage))
            {
                phoneSyncTool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);

                phoneSyncTool.ExitWithError("");
                return;
            }

            phoneSyncTool.WriteToStdOut("Starting synchronisation...");

            // The error text from synchronisation is passed straight to the error exit.
            if (!phoneSyncTool.ProcessData(out errorMessage))
            {
                phoneSyncTool.ExitWithError(errorMessage);

                return;
            }

            phoneSyncTool.Exit("Synchronisation operation complete.");
        }
        #endregion Main Algorithm

        #region Application functionality
         private bool ParseCommandLine(string[] args)
        {
            // The version line is skipped when no release date is set, but the fingerprint line is
            // always printed.
            if (!String.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            var commandLineApplication = new CommandLineApplication(); 
            commandLineApplication.HelpOption();
            
            // IsRequired marks the option as mandatory and rejects empty values, and each Accepts
            // adds a separate validator, so a path must both match the pattern and name an
            // existing file.
            var zebTrajectoryFileInOption = commandLineApplication.Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>", "The ZEB trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());
            
            // The pattern accepts only an all-lowercase or all-uppercase extension: "gyro.csv" and
            // "gyro.CSV" pass, but "gyro.Csv" fails.
            var gyroFileInOption = commandLineApplication.Option($"{s_GyroFileInShortSwitch}|{s_GyroFileInLongSwitch} <GyroFileIn>", "The phone gyro data file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a phone gyro data file path.")
                .Accepts(x => x.RegularExpression(@".*\.(csv|CSV)$"))
                .Accepts(x => x.ExistingFile());
            
            var imageFolderInOption = commandLineApplication.Option($"{s_ImageFolderInShortSwitch}|{s_ImageFolderInLongSwitch} <ImageFolderIn>", "The folder containing the images.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide the path of the folder containing the images.")
                .Accepts(x => x.ExistingDirectory());
            
            // The output folder only has to be present, not already existing.
            var imageFolderOutOption = commandLineApplication.Option($"{s_ImageFolderOutShortSwitch}|{s_ImageFolderOutLongSwitch} <ImageFolderOut>", "The folder to write the renamed images to.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a path for the folder to write the renamed images to.");
            
            var labelPositionsFileOutOption = commandLineApplication.Option($"{s_LabelPositionsFileOutShortSwitch}|{s_LabelPositionsFileOutLongSwitch} <LabelPositionsFileOut>", "The path of the file to write the label position data to.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a path for the label position file output.")
                .Accepts(x => x.LegalFilePath());
                
            // This is the one option not marked as required, and when it is given it must name an
            // existing directory.
            var trustedStorageLocationOption = commandLineApplication.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>", "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // The flag is set only when the OnExecute callback runs, which happens after
            // validation has succeeded.
            var parseSucceded = false;

            commandLineApplication.OnExecute(() =>
            {
                parseSucceded = true;
                
                return 0;
            });

            try
            {
                // When the help option is given, the library prints help and returns 0 without
                // calling OnExecute, so the flag stays false and the run stops without processing.
                var res = commandLineApplication.Execute(args);

                // A validation failure makes Execute return a non-zero code, which ends the run
                // here.
                if (res != 0 || !parseSucceded)
                {
                    return false;
                }

                m_ZebTrajectoryFileIn = zebTrajectoryFileInOption.Value();
                m_GyroFileIn = gyroFileInOption.Value();
                m_ImageFolderIn = imageFolderInOption.Value();
                m_ImageFolderOut = imageFolderOutOption.Value();
                m_LabelPositionsFileOut = labelPositionsFileOutOption.Value();
                m_TrustedStorageFolder = trustedStorageLocationOption.Value();

                return true;
            }
            catch (Exception e)
            {
                // Parsing exceptions, such as an unrecognised switch, are reported here instead of
                // being thrown out of Main.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Delegates to the base class check, passing the release date.
        /// </summary>
        private bool CheckLicensing(out string errorMessage)
        {
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // WriteToStdOut is passed in so that the synchroniser's progress messages go to this
            // console's standard output.
            var phoneSync = new PhoneScannerSync(m_ZebTrajectoryFileIn, m_GyroFileIn, m_ImageFolderIn, m_ImageFolderOut, m_LabelPositionsFileOut, WriteToStdOut);

            return phoneSync.Synchronise(out errorMessage);
        }        
        #endregion Application functionality
    }
}
