/*
 * Command-line entry point that reads a ZEB trajectory file, a LAS/LAZ point cloud, an output
 * folder and optional slicing settings, checks licensing, then hands the settings to
 * VerticalProfilerProcessor. Main runs three steps in a fixed order: ParseCommandLine,
 * CheckLicensing, then ProcessData. The first step that returns false ends the run with an error
 * exit, and the later steps are skipped. The private fields are shared state written by
 * ParseCommandLine and read by ProcessData, so processing only makes sense after a successful
 * parse.
 */
using System;
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.VerticalProfiler.Common;
using McMaster.Extensions.CommandLineUtils;
using CommandOption = McMaster.Extensions.CommandLineUtils.CommandOption;
using CommandOptionType = McMaster.Extensions.CommandLineUtils.CommandOptionType;

namespace GarviTor.Tools.VerticalProfiler.Tool
{
    public class VerticalProfilerTool : LicensedConsole
    {
        /// <summary>
        /// Only lower-case or all upper-case extensions pass, so "scan.laz" and "scan.LAZ" are
        /// accepted but "scan.Laz" is rejected.
        /// </summary>
        private const string s_LasLazFileExtensionRegex = @".*\.(las|LAS|laz|LAZ)$";

        private const string s_ZebTrajectoryFileShortSwitch = "-j";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_PointCloudFileShortSwitch = "-c";
        private const string s_PointCloudFileLongSwitch = "--pointcloudIn";

        private const string s_OutputFolderShortSwitch = "-o";
        private const string s_OutputFolderLongSwitch = "--outputFolder";

        private const string s_DecimationRateShortSwitch = "-d";
        private const string s_DecimationRateLongSwitch = "--decimationRate";

        private const string s_SliceThicknessShortSwitch = "-t";
        private const string s_SliceThicknessLongSwitch = "--sliceThickness";

        private const string s_AlignedLazOutputShortSwitch = "-l";
        private const string s_AlignedLazOutputLongSwitch = "--outputLaz";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        private string m_ZebTrajectoryFileIn;
        private string m_PointCloudFileIn;
        private string m_OutputFolder;
        /// <summary>
        /// Stays null when -d is not given, so the processor can tell "not given" apart from any
        /// explicit rate.
        /// </summary>
        private uint? m_DecimationRate;
        /// <summary>
        /// Stays null when -t is not given; the help text names
        /// VerticalProfilerProcessor.DefaultSliceThickness as the default in that case.
        /// </summary>
        private double? m_SliceThickness;
        private bool m_WriteAlignedLaz;
        private string m_TrustedStorageFolder;

        public VerticalProfilerTool() 
            : base(new VerticalProfilerToolInfo())
        {

        }


        static void Main(string[] args)
        {
            var app = new VerticalProfilerTool();

            // A failed parse exits with an empty message, because any error text has already been
            // written by the parser or by the catch block in ParseCommandLine.
            if (!app.ParseCommandLine(args))
            {
                app.ExitWithError("");
                return;
            }

            var errorMessage = "";

            // The same errorMessage variable is reused as the out target for both the licensing
            // check and the processing step.
            if (!app.CheckLicensing(out errorMessage))
            {
                app.WriteToStdErr($"Cannot process due to licensing issue: {errorMessage}");
                app.ExitWithError("");
                return;
            }

            if (!app.ProcessData(out errorMessage))
            {
                app.ExitWithError(errorMessage);
                return;
            }

            app.Exit("");
        }

        private bool ParseCommandLine(string[] args)
        {
            // The release date line is printed only when the licensing properties carry a
            // non-empty date.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
                ProgressUpdater($@"Binary version: {AppLicensingProperties.ReleaseDate}");

            ProgressUpdater($@"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            var app = new CommandLineApplication(); 
            app.HelpOption();

            // set the app name and description for the help page
            app.Name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = "Vertical Profiler Version: " +
                               ConsoleUtilites.TryGetInformationalVersion(
                                   System.Reflection.Assembly.GetExecutingAssembly());

            // INPUT SWITCH Validation
            var optionZebTrajIn = app
                .Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>",
                    "The ZEB trajectory file.", CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            var optionPointCloudIn = app
                .Option($"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>",
                    "The scan point cloud file to process.", CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide a scan point cloud file path.")
                .Accepts(x => x.RegularExpression(s_LasLazFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // OUTPUT Switch Validation
            var optionOutputFolder = app
                .Option($"{s_OutputFolderShortSwitch}|{s_OutputFolderLongSwitch} <OutputFolder>",
                    "The folder to write the output files to.", CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide an output folder.")
                .Accepts(x => x.LegalFilePath());

            // Decimation Switch Validation
            var optionDecimationRate = app
                .Option<int>($"{s_DecimationRateShortSwitch}|{s_DecimationRateLongSwitch} <DecimationRate>",
                    "Every Nth point of the cloud will be used for orientation calculations. " +
                    "Default is no decimation.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(1, 100));

            // Slice Thickness Switch Validation
            var optionSliceThickness = app
                .Option<double>($"{s_SliceThicknessShortSwitch}|{s_SliceThicknessLongSwitch} <SliceThickness>",
                    $"The thickness (m) of the slice. Default is {VerticalProfilerProcessor.DefaultSliceThickness}m.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0.01,50));

            // This is a NoValue switch, so its presence alone turns on aligned LAZ output, and any
            // text after it is not read as its value.
            var optionAlignedLaz = app
                .Option($"{s_AlignedLazOutputShortSwitch}|{s_AlignedLazOutputLongSwitch} <OutputLAZ>",
                    "Include this switch (no parameters) to output LAZ files of the slices aligned to original cloud.", CommandOptionType.NoValue);

            var optionTrustedStorage = app
                .Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                    "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // The flag is set only when OnExecute runs. When the library returns without calling
            // it, for example after printing help, a zero exit code alone would wrongly count as a
            // successful parse.
            var gotValues = false;

            // if no subcommands, this code will run
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });


            try
            {
                // Required and Accepts validation runs inside Execute. Parse errors that surface
                // as exceptions are caught below, and validation failures show up as a non-zero
                // exit code.
                var exitCode = app.Execute(args);

                // stop if no command is given or commands were not supplied correctly
                if (exitCode != 0 || !gotValues)
                    return false;

                m_ZebTrajectoryFileIn = optionZebTrajIn.Value();
                m_PointCloudFileIn = optionPointCloudIn.Value();
                m_OutputFolder = optionOutputFolder.Value();

                if (optionDecimationRate.HasValue())
                    m_DecimationRate = (uint) optionDecimationRate.ParsedValue;

                if (optionSliceThickness.HasValue())
                    m_SliceThickness = optionSliceThickness.ParsedValue;

                // The field is true only when -l appears on the command line.
                m_WriteAlignedLaz = optionAlignedLaz.HasValue();

                m_TrustedStorageFolder = optionTrustedStorage.Value();
                
                return true;
            }
            catch (Exception e)
            {
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }


        private bool CheckLicensing(out string errorMessage)
        {
            // The release date from the licensing properties is forwarded to the base class check,
            // which fills errorMessage when licensing fails.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // The fields set during parsing are passed in positional order, and WriteToStdOut is
            // passed as the processor's output callback.
            var processor = new VerticalProfilerProcessor(m_ZebTrajectoryFileIn, m_PointCloudFileIn, m_OutputFolder, m_DecimationRate, m_SliceThickness, m_WriteAlignedLaz, WriteToStdOut);

            // The processor's boolean result and error text go straight back to Main, which
            // decides the exit path.
            return processor.Process(out errorMessage);
        }
    }
}
