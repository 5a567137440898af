/*
 * Runs a licensed command-line tool that reads a ZEB trajectory file, an image time file and a
 * camera calibration file, then writes a GarviTor Connect file and optional Orbit and TerraPhoto
 * CSV files. Main runs three stages in order: ParseCommandLine, CheckLicensing, then ProcessData.
 * ParseCommandLine fills the settings object and the two extra fields, and ProcessData passes them
 * to ImagePoseFileProcessor, so parsing must succeed first. A failing stage ends the program with
 * an error exit, and later stages do not run.
 */
using System;
using GarviTor.Connect.Viewer;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Enumerations;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.PoseFileProcessing;
using GarviTor.Tools.ImagePoseFileCreator.Common;
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.ImagePoseFileCreator.Tool
{
    public class ImagePoseFileTool : LicensedConsole
    {
        #region CommandLine

        // ReSharper disable InconsistentNaming
        private const string s_ZebTrajectoryFileShortSwitch = @"-j";

        /// <summary>
        /// Each short and long constant pair is joined into a "short|long &lt;Value&gt;" template
        /// in ParseCommandLine, so for example -j and --zebTrajIn set the same option.
        /// </summary>
        private const string s_ZebTrajectoryFileLongSwitch = @"--zebTrajIn";

        private const string s_ImageTimeFileShortSwitch = @"-b";

        private const string s_ImageTimeFileLongSwitch = @"--imageTimeFileIn";

        private const string s_CameraCalibrationFileShortSwitch = @"-c";

        private const string s_CameraCalibrationFileLongSwitch = @"--cameraCalibrationIn";

        private const string s_ConnectFileShortSwitch = @"-g";

        private const string s_ConnectFileLongSwitch = @"--garvitorFileOut";

        private const string s_DatasetNameShortSwitch = @"-k";

        private const string s_DatasetNameLongSwitch = @"--datasetName";

        private const string s_ScannerTypeShortSwitch = @"-t";

        private const string s_ScannerTypeLongSwitch = @"--scannerType";

        private const string s_TrajectoryIndexOffsetShortSwitch = @"-f";

        private const string s_TrajectoryIndexOffsetLongSwitch = @"--trajectoryOffset";

        private const string s_OrbitFileShortSwitch = @"-o";

        private const string s_OrbitFileLongSwitch = @"--orbitFileOut";

        private const string s_TerraFileShortSwitch = @"-p";

        private const string s_TerraFileLongSwitch = @"--terraFileOut";

        private const string s_ImageOutputSamplingShortSwitch = @"-s";

        private const string s_ImageOutputSamplingLongSwitch = @"--imagesOutSampling";

        private const string s_TrustedStorageShortSwitch = @"-n";

        private const string s_TrustedStorageLongSwitch = @"--trustedStorage";

        /// <summary>
        /// Stays null until ParseCommandLine runs, and ProcessData reads it afterwards.
        /// </summary>
        private ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        /// <summary>
        /// Kept outside the settings object because ImagePoseFileProcessor takes it as its own
        /// constructor argument.
        /// </summary>
        private string m_ImageTimingFileIn;
        /// <summary>
        /// The default of 1 writes every image. It changes only when -s is given, and the range
        /// check (1 to 10000) keeps it from being zero or negative.
        /// </summary>
        private int m_ImageOutputSampling = 1;
        #endregion //CommandLine

        public ImagePoseFileTool()
            : base(new ImagePoseFileToolInfo())
        {
        }

        private static void Main(string[] args)
        {
            var imagePoseFileTool = new ImagePoseFileTool();

            if (!imagePoseFileTool.ParseCommandLine(args))
            {
                // The message is empty because any argument error has already been reported during
                // parsing, either by the catch block or by the library's validation output.
                imagePoseFileTool.ExitWithError("");
                return;
            }

            // Licensing is checked only after parsing succeeds, so a help request or bad arguments
            // exit without a licence check.
            if (!imagePoseFileTool.CheckLicensing(out var licenceErrorMessage))
            {
                imagePoseFileTool.WriteToStdErr("Cannot process due to licensing issue: " + licenceErrorMessage);
                imagePoseFileTool.ExitWithError("");
                return;
            }

            imagePoseFileTool.WriteToStdOut("Starting file creation...");
            // The same out variable is reused to carry the processing error, which becomes the
            // exit message.
            if (!imagePoseFileTool.ProcessData(out licenceErrorMessage))
            {
                imagePoseFileTool.ExitWithError(licenceErrorMessage);
                return;
            }

            imagePoseFileTool.Exit("File creation operation complete.");
        }

        private bool ParseCommandLine(string[] args)
        {
            // The version line is printed only when ReleaseDate is non-empty. The fingerprint
            // below is always printed, even when the run only asks for help.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($@"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($@"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            // The defaults are set before the options are built because the help text for -t and
            // -f reads them. They remain in place when those switches are absent.
            m_ImagePoseFileCreatorSettings = new ImagePoseFileCreatorSettings()
            {
                ScannerType = ScannerType.Viz,
                ScannerTypeForMetadata = PoseFileScannerType.Viz,
            };

            var application = new CommandLineApplication();
            application.HelpOption();
            // IsRequired(false, ...) makes the option mandatory and rejects an empty value. The
            // validators then require a matching extension and an existing file, so "run.txt" or
            // "RUN.TXT" is accepted if the file exists, while "run.Txt" fails the pattern.
            var zebTrajectoryFileInOption = application.Option(
                    $"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>",
                    "The path of the ZEB trajectory file (.txt or .gs-traj).",
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(@".*\.(txt|TXT|gs-traj|GS-TRAJ)$"))
                .Accepts(x => x.ExistingFile());

            var imageTimeFileInOption = application.Option(
                    $"{s_ImageTimeFileShortSwitch}|{s_ImageTimeFileLongSwitch} <ImageTimeFileIn>",
                    "The path of the image time file (.json).",
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide an image time file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            var cameraCalibrationOption = application.Option(
                    $"{s_CameraCalibrationFileShortSwitch}|{s_CameraCalibrationFileLongSwitch} <CameraCalFileIn>",
                    "The path of the camera calibration file (.json).",
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a camera calibration file path.")
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            // The output file only needs a legal path, not an existing one, because this tool
            // creates it.
            var connectFileOutOption = application.Option(
                    $"{s_ConnectFileShortSwitch}|{s_ConnectFileLongSwitch} <GarviTorFileOut>",
                    "The path of the GarviTor Connect output file (.gs-vision).",
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a GarviTor Connect output file path.")
                .Accepts(x => x.RegularExpression(@".*\.gs-vision"))
                .Accepts(x => x.LegalFilePath());

            var datasetNameOption = application.Option(
                $"{s_DatasetNameShortSwitch}|{s_DatasetNameLongSwitch} <DatasetName>",
                "[Optional] An identifying name for the data set.",
                CommandOptionType.SingleValue);

            // Both the help text and the validation pattern are built from GetBaseOptions, so only
            // those names pass validation and the later Enum.Parse gets a listed name.
            var scannerTypesNames = EnumerationUtilities.NameOptionsText(ScannerTypeUtilities.GetBaseOptions());
            var scannerTypeOption = application.Option(
                    $"{s_ScannerTypeShortSwitch}|{s_ScannerTypeLongSwitch} <ScannerType>",
                    $"[Optional] The scanner type ({scannerTypesNames}). " +
                    $"Default {m_ImagePoseFileCreatorSettings.ScannerType.ToString()}.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(EnumerationUtilities.NameRegex(ScannerTypeUtilities.GetBaseOptions())));

            // Option<int> makes the library parse the value as an integer. Values outside -10000
            // to 10000 fail validation before they reach the settings.
            var trajectoryIndexOffsetOption = application.Option<int>(
                    $"{s_TrajectoryIndexOffsetShortSwitch}|{s_TrajectoryIndexOffsetLongSwitch} <TrajectoryIndexOffset>",
                    $"[Optional] The number of samples to offset the trajectory index by. " +
                    $"Default {m_ImagePoseFileCreatorSettings.TrajectoryIndexOffset}.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.Range(-10000, 10000));

            var orbitFileOutOption = application.Option(
                    $"{s_OrbitFileShortSwitch}|{s_OrbitFileLongSwitch} <OrbitFileOut>",
                    "[Optional] The path of the Orbit output file. Default is for no Orbit output file (.csv).",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.CSVFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            var terraFileOutOption = application.Option(
                    $"{s_TerraFileShortSwitch}|{s_TerraFileLongSwitch} <TerraFileOut>",
                    "[Optional] The path of the TerraPhoto output file. " +
                    "Default is for no TerraPhoto output file (.csv).",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.CSVFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            // The value gives the output step N, so 3 writes every third image according to the
            // help text.
            var imagesOutSamplingOption = application.Option<int>(
                    $"{s_ImageOutputSamplingShortSwitch}|{s_ImageOutputSamplingLongSwitch} <ImagesOutSampling>",
                    "Sampling rate of the output images. " +
                    "Define N to write out every Nth image. " +
                    "Default is 1 (to write every image).",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.Range(1, 10000));

            var trustedStorageLocationOption = application.Option(
                    $"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                    "The location of the licensing trusted storage.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // The handler sets this only when parsing and validation succeed. When help is shown,
            // Execute can return 0 without running the handler, and this flag stops that case from
            // counting as success.
            bool gotValues = false;
            application.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // A non-zero result means a validation error, and a false flag means help was
                // shown, so either one ends the run before any settings are read.
                if (application.Execute(args) != 0 || !gotValues)
                    return false;

                // Value() returns null for options that were not given, so the optional outputs
                // and the dataset name stay null when omitted.
                m_ImagePoseFileCreatorSettings.TrajectoryFileIn = zebTrajectoryFileInOption.Value();
                m_ImageTimingFileIn = imageTimeFileInOption.Value();
                m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn = cameraCalibrationOption.Value();
                m_ImagePoseFileCreatorSettings.GSVisionFileOut = connectFileOutOption.Value();
                m_ImagePoseFileCreatorSettings.DatasetName = datasetNameOption.Value();
                if (scannerTypeOption.HasValue())
                {
                    // The text has already matched the scanner-name pattern, so Enum.Parse
                    // receives one of the listed names.
                    m_ImagePoseFileCreatorSettings.ScannerType = (ScannerType)Enum.Parse(typeof(ScannerType), scannerTypeOption.Value());
                    m_ImagePoseFileCreatorSettings.SetMetadataScannerTypeFromMain();
                    // The metadata type is replaced only when the same name exists in
                    // PoseFileScannerType. Otherwise the value set by
                    // SetMetadataScannerTypeFromMain stays.
                    if (Enum.TryParse(scannerTypeOption.Value(), out PoseFileScannerType poseFileScannerType))
                    {
                        m_ImagePoseFileCreatorSettings.ScannerTypeForMetadata = poseFileScannerType;
                    }
                }

                if (trajectoryIndexOffsetOption.HasValue())
                {
                    // ParsedValue is read only when the switch was given, so the default offset
                    // stays otherwise.
                    m_ImagePoseFileCreatorSettings.TrajectoryIndexOffset = trajectoryIndexOffsetOption.ParsedValue;
                }
                if (imagesOutSamplingOption.HasValue())
                {
                    m_ImageOutputSampling = imagesOutSamplingOption.ParsedValue;
                }
                m_ImagePoseFileCreatorSettings.OrbitFileOut = orbitFileOutOption.Value();
                m_ImagePoseFileCreatorSettings.TerraFileOut = terraFileOutOption.Value();

                return true;
            }
            catch (Exception e)
            {
                // Unrecognised switches or parse failures raised by Execute end up here and are
                // reported on standard error.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Passes the build's ReleaseDate to the base licensing check.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // WriteToStdOut is passed in as the processor's progress output, so its messages go to
            // the console.
            var fileProcessor = new ImagePoseFileProcessor(m_ImagePoseFileCreatorSettings, m_ImageTimingFileIn,
                m_ImageOutputSampling, WriteToStdOut
                );
            return fileProcessor.CreateFiles(out errorMessage);
        }
    }
}
