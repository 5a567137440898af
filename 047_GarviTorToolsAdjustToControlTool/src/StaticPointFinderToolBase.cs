/*
 * Base for static-point-finder console tools: it declares their command-line options, parses them
 * into protected fields, and runs a fixed sequence of version and fingerprint output, argument
 * parsing, licence check and data processing. The constructor registers every option on one
 * parser. RunCommandLine calls ParseCommandLineArguments, which copies parsed values into the m_
 * fields; the overridable ProcessData then reads those fields. Any failing step ends the run
 * through ExitWithError before later steps start.
 */
using System;

using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

using McMaster.Extensions.CommandLineUtils;



namespace GarviTor.Tools.AdjustToControl.ToolCommon
{
    /// <summary>
    /// Derived tools override ProcessData, and optionally ParseCommandLineArguments, and reuse the
    /// shared option set and run order.
    /// </summary>
    public abstract class StaticPointFinderToolBase : LicensedConsole
    {
        private const string s_ZebTrajectoryFileShortSwitch = "-j";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_OutputFolderShortSwitch = "-o";
        private const string s_OutputFolderLongSwitch = "--outputFolder";

        private const string s_VelocityThresholdShortSwitch = "-v";
        private const string s_VelocityThresholdLongSwitch = "--velocityThreshold";

        private const string s_MinimumStaticDurationShortSwitch = "-d";
        private const string s_MinimumStaticDurationLongSwitch = "--minimumStaticDuration";

        private const string s_KeepDuplicateStaticsShortSwitch = "-i";
        private const string s_KeepDuplicateStaticsLongSwitch = "--keepDuplicateStatics";

        private const string s_DatasetNameShortSwitch = "-k";
        private const string s_DatasetNameLongSwitch = "--datasetName";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";


        /// <summary>
        /// A single parser owns all the options below, so help output and validation cover every
        /// switch together.
        /// </summary>
        protected readonly CommandLineApplication m_CommandLineParser;


        protected readonly CommandOption m_ZebTrajFileOption;
        protected readonly CommandOption m_OutputFolderOption;
        protected readonly CommandOption<double> m_VelocityThresholdCommandOption   ;
        protected readonly CommandOption<int> m_StaticDurationCommandOption;
        protected readonly CommandOption m_KeepDuplicateStaticsOption;
        protected readonly CommandOption m_DatasetNameOption;
        protected readonly CommandOption m_TrustedStorageFolderOption;


        /// <summary>
        /// Values copied from the options after a successful parse; they stay at their defaults
        /// until ParseCommandLineArguments runs.
        /// </summary>
        protected string m_ZebTrajectoryFileIn;
        protected string m_OutputFolder;
        protected double? m_VelocityThreshold;
        protected uint? m_MinimumStaticDurationS;
        /// <summary>
        /// Starts true, so duplicates are removed unless the keep switch is present.
        /// </summary>
        protected bool m_RemoveDuplicates = true;
        protected string m_DatasetName;
        protected string m_TrustedStorageFolder;


        public StaticPointFinderToolBase(
            ApplicationLicenceInfo applicationLicenceInfo) :
            base(applicationLicenceInfo)
        {
             m_CommandLineParser = new McMaster.Extensions.CommandLineUtils.CommandLineApplication();
            m_CommandLineParser.HelpOption();

            // Required, with empty values rejected. The path must match the trajectory extension
            // pattern and name an existing file, or parsing fails with a validation error.
            m_ZebTrajFileOption = m_CommandLineParser.
                                    Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>", "The ZEB trajectory file.", CommandOptionType.SingleValue).
                                        IsRequired(false, "You must provide a ZEB trajectory file path.").
                                            Accepts(x=>x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex)).
                                                Accepts(x=>x.ExistingFile());
            
            // Only checked for being a legal path; the folder need not exist at parse time.
            m_OutputFolderOption = m_CommandLineParser.
                                    Option($"{s_OutputFolderShortSwitch}|{s_OutputFolderLongSwitch} <OutputFolder>", "The folder to write the output files to.", CommandOptionType.SingleValue).
                                        IsRequired(false, "You must provide a folder for the output files.").
                                            Accepts(x=>x.LegalFilePath());

            
             // No validator, so any value that parses as a double is accepted; the 0.2 in the help
             // text is not set here.
             m_VelocityThresholdCommandOption = m_CommandLineParser.
                                                Option<double>($"{s_VelocityThresholdShortSwitch}|{s_VelocityThresholdLongSwitch} <VelocityThreshold>", "[Optional]: The threshold below which the velocity must fall for a static. Default 0.2.", CommandOptionType.SingleValue);

             // Restricted to 1 to 100 seconds, so the later cast to uint never sees a negative
             // value.
             m_StaticDurationCommandOption = m_CommandLineParser.
                                                 Option<int>($"{s_MinimumStaticDurationShortSwitch}|{s_MinimumStaticDurationLongSwitch} <StaticDuration>", "[Optional]: The minimum duration of a static location (seconds). Default 6.", CommandOptionType.SingleValue).
                                                    Accepts(x => x.Range(1, 100));

             // NoValue switch: its presence alone is the flag.
             m_KeepDuplicateStaticsOption = m_CommandLineParser.Option($"{s_KeepDuplicateStaticsShortSwitch}|{s_KeepDuplicateStaticsLongSwitch} <KeepDuplicateStatics>", "[Optional]: Include switch (no parameters) to keep statics for matching that are within 10cm of others. Default is to remove.", CommandOptionType.NoValue);

             
             m_DatasetNameOption = m_CommandLineParser.Option($"{s_DatasetNameShortSwitch}|{s_DatasetNameLongSwitch} <DatasetName>", "[Optional]: Name of the dataset which the static points belong to. Default is no name.", CommandOptionType.SingleValue);


             // Must name an existing directory when given.
             m_TrustedStorageFolderOption = m_CommandLineParser.
                                                    Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>", "[Optional]: The location of the licensing trusted storage.", CommandOptionType.SingleValue).
                                                        Accepts(x=>x.ExistingDirectory());

        }


        /// <summary>
        /// Printing the version and fingerprint before parsing means they appear even when the
        /// arguments are bad.
        /// </summary>
        protected void RunCommandLine(string[] args)
        {
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }

            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            // The parser or the catch block has already reported the problem, so the exit message
            // is empty.
            if (!ParseCommandLineArguments(args))
            {
                ExitWithError("");
                return;
            }

            string errorMessage = "";

            // The licence is checked only after arguments parse, so a bad command line fails
            // without any licence check.
            if (!CheckLicensing(out errorMessage))
            {
                WriteToStdErr($"Cannot process due to licensing issue: {errorMessage}");
                ExitWithError("");
                return;
            }

            WriteToStdOut("Starting processing...");

            // The error text from ProcessData becomes the exit message; success ends with the
            // completion message.
            if (!ProcessData(out errorMessage))
            {
                ExitWithError(errorMessage);
                return;
            }

            Exit("Processing complete.");
        }

        /// <summary>
        /// Returns true only when the parser ran its execute handler with exit code 0; parse
        /// exceptions are caught, reported to stderr and turned into false.
        /// </summary>
        protected virtual bool ParseCommandLineArguments(string[] args)
        {
            bool gotValues = false;

            // The handler runs only after parsing and validation succeed. When it does not run,
            // for example when help is shown, gotValues stays false.
            m_CommandLineParser.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // Execute returns nonzero on validation failure, so both checks are needed to tell
                // a real run from help or an error.
                if (m_CommandLineParser.Execute(args) != 0 || !gotValues)
                {
                    return false;
                }

                m_ZebTrajectoryFileIn = m_ZebTrajFileOption.Value();
                


                // Unset options leave the nullable fields null, so consumers can tell an omitted
                // value from a given one.
                if  (m_VelocityThresholdCommandOption.HasValue())
                {
                    m_VelocityThreshold = m_VelocityThresholdCommandOption.ParsedValue;
                }

                
                if  (m_StaticDurationCommandOption.HasValue())
                {
                    // For example, "-d 6" gives ParsedValue 6 and stores 6u.
                    m_MinimumStaticDurationS = (uint)m_StaticDurationCommandOption.ParsedValue;
                }

                if (m_KeepDuplicateStaticsOption.HasValue())
                {
                    m_RemoveDuplicates = false;
                }

                // An omitted dataset name becomes an empty string rather than null.
                m_DatasetName = (m_DatasetNameOption.HasValue()) ? m_DatasetNameOption.Value() : "";

                // Value() gives null when an option was not supplied, so these fields may be null.
                m_OutputFolder = m_OutputFolderOption.Value();
                m_TrustedStorageFolder = m_TrustedStorageFolderOption.Value();

                return true;

            }
            catch (Exception ex)
            {
                WriteToStdErr($"Command Line argument error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Passes the release date to the inherited licence check; errorMessage carries its reason
        /// on failure.
        /// </summary>
        private bool CheckLicensing(out string errorMessage)
        {            
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out  errorMessage);
        }

        /// <summary>
        /// Default does nothing and reports success; overrides do the tool's actual work using the
        /// parsed fields.
        /// </summary>
        protected virtual bool ProcessData(out string errorMessage)
        {
            errorMessage = "";
            return true;
        }

       
    }
}
