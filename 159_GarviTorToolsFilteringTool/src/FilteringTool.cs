/*
 * Command-line tool that range-filters a LAS/LAZ point cloud using a ZEB trajectory text file and
 * writes the filtered cloud. Main runs ParseCommandLine, CheckLicensing and ApplyRangeFilter in
 * that order and stops at the first one that returns false, calling ExitWithError with that step's
 * message. ParseCommandLine validates the switches and stores them in private properties.
 * ApplyRangeFilter then hands those properties to RangeFiltering. Progress text from parsing and
 * filtering goes through the inherited ProgressUpdater.
 */
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.Filtering.Common;
using GarviTor.Tools.Filtering.RangeFilter;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.IO;
using System.Reflection;

namespace GarviTor.Tools.Filtering.Tool
{
    public class FilteringTool : LicensedConsole
    {
        /// <summary>
        /// Each short/long pair is joined as "short|long &lt;ValueName&gt;" to form one option
        /// template in ParseCommandLine, so changing these fields before parsing changes the
        /// switches the tool accepts.
        /// </summary>
        public static string s_ZebTrajectoryFileShortSwitch = "-j";
        public static string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";
        public static string s_PointCloudFileShortSwitch = "-p";
        public static string s_PointCloudFileLongSwitch = "--pointcloudIn";
        public static string s_MinFilterRangeShortSwitch = "-c";
        public static string s_MinFilterRangeLongSwitch = "--minFilterRange";
        public static string s_MaxFilterRangeShortSwitch = "-f";
        public static string s_MaxFilterRangeLongSwitch = "--maxFilterRange";
        public static string s_OutputFilePathShortSwitch = "-o";
        public static string s_OutputFilePathLongSwitch = "--filteredPointcloudOut";
        public static string s_TrustedStorageShortSwitch = "-n";
        public static string s_TrustedStorageLongSwitch = "--trustedStorage";

        string ZebTrajectoryFile {  get; set; }
        string PointCloudFile { get; set; }
        double MinFilterRange { get; set; }
        /// <summary>
        /// The Double.MaxValue default leaves the range open-ended when only the minimum switch is
        /// given. MinFilterRange keeps its default of 0 when only the maximum is given.
        /// </summary>
        double MaxFilterRange { get; set; } = Double.MaxValue;
        string OutputFilePath { get; set; }
        string TrustedStorageFolder { get; set; }

        public FilteringTool() : base(new FilteringToolInfo()) { }

        static void Main(string[] args)
        {
            FilteringTool filteringTool = new FilteringTool();

            if (!filteringTool.ParseCommandLine(args))
            {
                // No text is passed here because the specific parse errors are written to stderr
                // inside ParseCommandLine.
                filteringTool.ExitWithError("");
                return;
            }

            string errorMessage;
            if (!filteringTool.CheckLicensing(out errorMessage))
            {
                filteringTool.ExitWithError("Cannot process due to licensing issue: " + errorMessage);
                return;
            }

            if (!filteringTool.ApplyRangeFilter(out errorMessage))
            {
                filteringTool.ExitWithError(errorMessage);
                return;
            }

            filteringTool.Exit("Range filtering operation complete.");
        }

        private bool ParseCommandLine(string[] args)
        {
            // The release date line is printed only when a release date is set. The fingerprint
            // line below is always printed, even when parsing later fails.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            var commandLineApplication = new CommandLineApplication();
            commandLineApplication.HelpOption();

            commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
            commandLineApplication.Description = new FilteringToolInfo().ApplicationTitle + " Version: " + GarviTor.General.ConsoleApplications.ConsoleUtilites.TryGetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());


            // IsRequired(false, ...) leaves this option optional, so Value() gives null when it is
            // absent. When present, the name must end in .txt or .TXT and the file must exist; for
            // example, "traj.Txt" is rejected.
            var zebTrajectoryFile = commandLineApplication.Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>",
                                                               "The ZEB trajectory file.",
                                                               CommandOptionType.SingleValue)
                                                         .IsRequired(false, "You must provide a ZEB trajectory file path.")
                                                         .Accepts(x => x.RegularExpression(@".*\.(txt|TXT)$"))
                                                         .Accepts(x => x.ExistingFile());

            var pointcloudFile = commandLineApplication.Option($"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>",
                                                                "The point cloud file to process.",
                                                                CommandOptionType.SingleValue)
                                                         .IsRequired(false, "You must provide a point cloud file path.")
                                                         .Accepts(x => x.RegularExpression(@".*\.(las|LAS|laz|LAZ)$"))
                                                         .Accepts(x => x.ExistingFile());

            // These are typed options, so the text is parsed as a double. ParsedValue is read only
            // after HasValue() confirms the switch was given.
            var minFilterRange = commandLineApplication.Option<double>($"{s_MinFilterRangeShortSwitch}|{s_MinFilterRangeLongSwitch} <MinFilterRange>", "The minimum range of the filter (m).", CommandOptionType.SingleValue);
            var maxFilterRange = commandLineApplication.Option<double>($"{s_MaxFilterRangeShortSwitch}|{s_MaxFilterRangeLongSwitch} <MaxFilterRange>", "The maximum range of the filter (m).", CommandOptionType.SingleValue);

            var outputFilePath = commandLineApplication.Option($"{s_OutputFilePathShortSwitch}|{s_OutputFilePathLongSwitch} <FilteredPointcloudFileOut>",
                                                               "The path of the filtered point cloud output file.",
                                                               CommandOptionType.SingleValue)
                                                       .Accepts(x => x.RegularExpression(@".*\.(las|LAS|laz|LAZ)$"))
                                                       .Accepts(x => x.LegalFilePath());

            var trustedStorageFolder = commandLineApplication.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                                                                  "The location of the licensing trusted storage.",
                                                                  CommandOptionType.SingleValue)
                                                        .Accepts(x => x.ExistingDirectory());

            // The flag is set only when OnExecute runs, which happens after parsing and validation
            // succeed. A run that shows help can return 0 without reaching OnExecute, and this
            // flag tells that case apart from a real run.
            bool gotValues = false;
            commandLineApplication.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // A non-zero result means an option validator, such as the extension regex or the
                // existing-file check, rejected an argument.
                if (commandLineApplication.Execute(args) != 0 || !gotValues)
                {
                    return false;
                }

                ZebTrajectoryFile = zebTrajectoryFile.Value();
                PointCloudFile = pointcloudFile.Value();

                // At least one bound must be given. A run with neither would pass every point and
                // is refused.
                if (!minFilterRange.HasValue() && !maxFilterRange.HasValue())
                {
                    WriteToStdErr("No filter range has been specified.");
                    return false;
                }

                if (minFilterRange.HasValue())
                    MinFilterRange = minFilterRange.ParsedValue;

                if (maxFilterRange.HasValue())
                    MaxFilterRange = maxFilterRange.ParsedValue;

                // For example, "-c 5" alone gives the range 5 to Double.MaxValue. "-c 3 -f 2"
                // passes this check and is then rejected by the ordering check below. Equal
                // bounds, such as "-c 2 -f 2", are accepted.
                if (MinFilterRange < 0 || MaxFilterRange < 0)
                {
                    WriteToStdErr("Filter range values can not be negative.");
                    return false;
                }

                if (MaxFilterRange < MinFilterRange)
                {
                    WriteToStdErr("Maximum filter range must be greater than or equal to the minimum range.");
                    return false;
                }

                // This adds to the LegalFilePath validator. The whole string is checked against
                // invalid path characters, and the part after the last separator is checked
                // against invalid file-name characters.
                if (outputFilePath.HasValue())
                {
                    var filePath = outputFilePath.Value();
                    var fileName = Path.GetFileName(outputFilePath.Value());
                    bool validPath = filePath.IndexOfAny(Path.GetInvalidPathChars()) == -1;
                    bool validFileName = fileName.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
                    if (!validPath || !validFileName)
                    {
                        WriteToStdErr($"'{outputFilePath.Value()}' is an invalid file path.");
                        return false;
                    }
                }
                // A null value means no output path was given. It is passed through unchanged to
                // RangeFiltering.
                OutputFilePath = outputFilePath.HasValue() ? outputFilePath.Value() : null;

                // Value() is null when the switch is absent. When present, the directory existence
                // check above has already passed.
                TrustedStorageFolder = trustedStorageFolder.Value();

                return true;
            }
            catch (Exception e)
            {
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh FilteringToolInfo and passes it with the release date. Any failure reason
        /// comes back in errorMessage, which Main prefixes with its licensing text.
        /// </summary>
        private bool CheckLicensing(out string errorMessage)
        {
            return LicenceChecks.CheckLicensing(new FilteringToolInfo(), AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        /// <summary>
        /// Relies on ParseCommandLine having already set the properties. ProgressUpdater is passed
        /// as a callback, so filtering progress appears on the same output as the tool's own
        /// messages.
        /// </summary>
        private bool ApplyRangeFilter(out string errorMessage)
        {
            return RangeFiltering.ApplyRangeFilter(ZebTrajectoryFile, PointCloudFile, MinFilterRange, MaxFilterRange, OutputFilePath, ProgressUpdater, out errorMessage);
        }
    }
}
