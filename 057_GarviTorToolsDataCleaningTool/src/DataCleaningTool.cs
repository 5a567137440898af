/*
 * Runs a console program that reads command-line options, checks licensing, then hands a JSON
 * processing file to DataCleaningProcessor and exits with its outcome. Main calls
 * ParseCommandLine, CheckLicensing and ProcessData in that order and stops with ExitWithError at
 * the first one that returns false. ParseCommandLine stores the JSON path in m_JsonFileIn, which
 * ProcessData reads later, so processing relies on a successful parse having run first.
 */
using GarviTor.General.ConsoleApplications;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Reflection;
using GarviTor.General.Logging;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.DataCleaning.Common;

namespace GarviTor.Tools.DataCleaning.Tool
{
    public class DataCleaningTool : LicensedConsole
    {
        /// <summary>
        /// Matches paths ending in ".json" or ".JSON" only, so a mixed-case extension such as
        /// ".Json" fails the -j validator.
        /// </summary>
        private const string s_JsonFileExtensionRegex = ".*\\.(json|JSON)$";
        private const string s_JsonFileShortSwitch = "-j";
        private const string s_JsonFileLongSwitch = "--jsonFileIn";
        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        /// <summary>
        /// Set by ParseCommandLine only after a successful parse, then passed to the processor by
        /// ProcessData.
        /// </summary>
        private string m_JsonFileIn;

        /// <summary>
        /// Titled with the application title and handed to DataCleaningProcessor.
        /// </summary>
        protected Logger m_Logger;

        public DataCleaningTool() : base(new DataCleaningToolInfo())
        {
            m_Logger = new Logger(new DataCleaningToolInfo().ApplicationTitle);
        }

        private static void Main(string[] args)
        {
            // Prefers the informational version and falls back to the formatted assembly version
            // when that is null or empty.
            string version = ConsoleUtilites.GetInformationalVersion(Assembly.GetExecutingAssembly());

            if (string.IsNullOrEmpty(version))
            {
                version = ConsoleUtilites.FormatVersion(Assembly.GetExecutingAssembly().GetName().Version);
            }

            DataCleaningTool tool = new DataCleaningTool();


            // Parse errors have already been written, so this exit passes an empty message.
            if (!tool.ParseCommandLine(args, version))
            {
                tool.ExitWithError("");
                return;
            }

            string errorMessage;
            if (!tool.CheckLicensing(out errorMessage))
            {
                tool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                tool.ExitWithError("");
                return;
            }

            tool.WriteToStdOut("Application version: " + version);
            tool.WriteToStdOut("Starting processing...");
            tool.WriteToStdOut("");
            
            // On failure the processor's error message becomes the exit message.
            if (!tool.ProcessData(out errorMessage))
            {
                tool.ExitWithError(errorMessage);
                return;
            }
            
            tool.Exit("Processing operation complete.");
        }

        private bool ParseCommandLine(string[] args, string version)
        {
            // The release-date line is printed only when a release date is set.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));
            CommandLineApplication commandLineApplication = new CommandLineApplication();

            commandLineApplication.HelpOption();
            commandLineApplication.Description = "Data Cleaning Processor Version: " + version + Environment.NewLine
                                                 + "Provides various filtering options for use in cleaning noise from a point cloud.";
            // The value must both match the extension pattern and name an existing file, or
            // parsing fails.
            CommandOption jsonFileInOption = commandLineApplication.Option($"{s_JsonFileShortSwitch}|{s_JsonFileLongSwitch} <JSONFileIn>",
                                                                           "The JSON file defining the required processing.",
                                                                           CommandOptionType.SingleValue)
                                                                   .IsRequired(false, "You must provide the file path of the JSON file defining the processing.")
                                                                   .Accepts(x => x.RegularExpression(s_JsonFileExtensionRegex))
                                                                   .Accepts(x => x.ExistingFile());
            // This option's value must be an existing directory.
            commandLineApplication.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                                          "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                                  .Accepts(x => x.ExistingDirectory());

            // Becomes true only inside the OnExecute callback, which runs after the options have
            // been parsed and validated. A zero return code alone is therefore not taken as
            // success.
            bool gotValues = false;

            commandLineApplication.OnExecute(() => {
                gotValues = true;
                return 0;
            });

            try
            {
                // Returns false unless Execute returned 0 and the callback ran.
                if (commandLineApplication.Execute(args) != 0 || ! gotValues)
                {
                    return false;
                }
                
                // Value() gives the value supplied for -j, or null when the switch was absent.
                m_JsonFileIn = jsonFileInOption.Value();
                return true;
            }
            catch (Exception e)
            {
                // Exceptions thrown while parsing or validating arguments are reported here rather
                // than escaping Main.
                WriteToStdErr("Command Line argument error: " + e.Message);

                return false;
            }
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Delegates to the base check, passing the application's release date.
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // A new processor is built on each call, and its result and error message are passed
            // straight back to Main.
            DataCleaningProcessor dataCleaningProcessor = new DataCleaningProcessor(m_JsonFileIn, m_Logger);
            return dataCleaningProcessor.Process(out errorMessage);
        }
    }
}
