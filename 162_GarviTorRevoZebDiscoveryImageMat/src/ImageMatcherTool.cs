/*
 * Runs a command-line tool that reads paths and calibration numbers from its arguments, checks
 * licensing, and then passes everything to ZebDiscoveryImageMatcher.ConnectAlign. Main keeps a
 * fixed order: ParseCommandLine fills the instance fields, CheckLicensing must pass, and only then
 * does DoAlignment read those fields, so the fields are written once by parsing and read once by
 * alignment. Arguments are checked twice, first by the option validators of
 * McMaster.Extensions.CommandLineUtils and then by AllArgPathsAreValid, which adds its own rules
 * such as requiring fully qualified paths. The process exit code comes from DoAlignment: 0 on
 * success and 1 on alignment failure.
 */
using GarviTor.Revo.ZebDiscovery.ImageMatcher.Calibration;
using GarviTor.Revo.ZebDiscovery.PipelineCommon;

using GarviTor.Revo.ZebDiscovery;

using System;
using System.IO;
using System.Reflection;

using McMaster.Extensions.CommandLineUtils;

using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

using GarviTor.General.ConsoleApplications;

#pragma warning disable S2696

namespace GarviTor.Revo.ZebDiscovery.ImageMatcher.Tool
{
    /// <summary>
    /// Keeps the parsed arguments between parsing and alignment; m_Logger, the console writers, the
    /// exit helpers and the licensing overload are not declared here and come through
    /// DiscoConsoleBase, which is built with an ImageMatchingToolInfo.
    /// </summary>
    public class ImageMatcherTool : DiscoConsoleBase
    {
        /// <summary>
        /// Patterns for the Accepts validators; only all-lower or all-upper extensions match, so
        /// "track.txt" and "track.TXT" pass while "track.Txt" is rejected.
        /// </summary>
        private const string s_TxtFileExtensionRegex = @".*\.(txt|TXT)$";
        private const string s_CsvFileExtensionRegex = @".*\.(csv|CSV)$";
        private const string s_JsonFileExtensionRegex = @".*\.(json|JSON)$";

        /// <summary>
        /// Each pair is joined as "-j|--zebTrajIn" in ParseCommandLine, so every short letter must
        /// stay unique across the options, and HelpOption already takes -h and -?.
        /// </summary>
        private const string s_ZebTrajectoryFileShortSwitch = "-j";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_CameraTrajectoryFileShortSwitch = "-t";
        private const string s_CameraTrajectoryFileLongSwitch = "--cameraTrajIn";

        private const string s_ImageListFileShortSwitch = "-l";
        private const string s_ImageListFileLongSwitch = "--imageListIn";

        private const string s_ImageFolderShortSwitch = "-i";
        private const string s_ImageFolderLongSwitch = "--imageFileFolder";

        private const string s_ScannerCentredFileOutShortSwitch = "-s";
        private const string s_ScannerCentredFileOutLongSwitch = "--scannerCentredOut";

        private const string s_CameraCentredFileOutShortSwitch = "-c";
        private const string s_CameraCentredFileOutLongSwitch = "--cameraCentredOut";

        private const string s_AlignmentFileOutShortSwitch = "-a";
        private const string s_AlignmentFileOutLongSwitch = "--alignmentInfoOut";

        private const string s_RPHFileOutShortSwitch = "-q";
        private const string s_RPHFileOutLongSwitch = "--rphFileOut";

        private const string s_LeverArmXShortSwitch = "-x";
        private const string s_LeverArmXLongSwitch = "--leverArmX";

        private const string s_LeverArmYShortSwitch = "-y";
        private const string s_LeverArmYLongSwitch = "--leverArmY";

        private const string s_LeverArmZShortSwitch = "-z";
        private const string s_LeverArmZLongSwitch = "--leverArmZ";

        private const string s_RollOffsetShortSwitch = "-r";
        private const string s_RollOffsetLongSwitch = "--rollOffset";

        private const string s_PitchOffsetShortSwitch = "-p";
        private const string s_PitchOffsetLongSwitch = "--pitchOffset";

        private const string s_HeadingOffsetShortSwitch = "-d";
        private const string s_HeadingOffsetLongSwitch = "--headingOffset";

        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        /// <summary>
        /// Input paths from the options; they stay null until ParseCommandLine succeeds, and
        /// optional ones remain null when their switch is absent.
        /// </summary>
        private string m_ZebTrajectoryFile = null;
        private string m_CameraTrajectoryFile = null;
        private string m_ImageListFile = null;
        private string m_ImageFolder = null;

        /// <summary>
        /// Output paths, filled the same way as the inputs and then passed unchanged to
        /// ConnectAlign.
        /// </summary>
        private string m_ScannerCenteredFileOut = null;
        private string m_CameraCenteredFileOut = null;
        private string m_AlignmentInfoFileOut = null;
        private string m_RPHFileOut = null;

        /// <summary>
        /// Created as a zero calibration in ParseCommandLine, after which all six lever-arm and
        /// offset values are overwritten from the options.
        /// </summary>
        private CalibrationInfo m_CalibrationInfo = null;

        private string m_TrustedStorageFolder = null;

        public ImageMatcherTool() 
            : base(new ImageMatchingToolInfo())
        { }

        /// <summary>
        /// Each failure branch returns right after its exit helper, so licensing is never checked
        /// on bad arguments and alignment never runs without a licence.
        /// </summary>
        static void Main(string[] args)
        {
            ImageMatcherTool tool = new ImageMatcherTool();

            if (!tool.ParseCommandLine(args))
            {
                // The message is empty because parse failures have already been reported by the
                // library validators, the exception handler or the logger.
                tool.ExitWithError("");
                return;
            }

            string errorMessage = "";
            if (!tool.CheckLicensing(out errorMessage))
            {
                tool.ExitWithError($"Cannot process due to licensing issue: {errorMessage}");
                return;
            }
            
            // The message goes to stdout for exit code 0 and to stderr otherwise, an empty message
            // prints nothing, and the code is passed through to the process unchanged.
            int alignmentExitCode = tool.DoAlignment(out string alignmentMessage);
            if (!string.IsNullOrEmpty(alignmentMessage))
            {
                if (alignmentExitCode == 0)
                {
                    tool.WriteToStdOut(alignmentMessage);
                }
                else
                {
                    tool.WriteToStdErr(alignmentMessage);
                }
            }
            tool.ExitWithSpecificError(alignmentExitCode, "");
        }

        /// <summary>
        /// Returns true only when the library ran the OnExecute callback and every path then passed
        /// AllArgPathsAreValid; help requests, validation errors and exceptions all give false.
        /// </summary>
        private bool ParseCommandLine(string[] args)
        {
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }

            // Printed before any parsing, so it appears even for -h or for bad arguments.
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            CommandLineApplication app = new CommandLineApplication();
            app.HelpOption();
            app.Name = Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = $"{new ImageMatchingToolInfo().ApplicationTitle} Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // The first argument of IsRequired is allowEmptyStrings, so this option, like the
            // image folder and scanner-centred output, is mandatory and may not be empty;
            // ExistingFile accepts an existing relative path, which only FilePathIsValid rejects
            // later.
            CommandOption zebTrajectoryFileOption = app
                .Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFile>", $"The ZEB trajectory file.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(s_TxtFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            CommandOption imageFolderOption = app
                .Option($"{s_ImageFolderShortSwitch}|{s_ImageFolderLongSwitch} <ImageFileFolder>", $"The folder containing the image files.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide an image file folder.")
                .Accepts(x => x.ExistingDirectory());

            // Output paths need only be legal paths, not existing ones.
            CommandOption scannerCentredFileOutOption = app
                .Option($"{s_ScannerCentredFileOutShortSwitch}|{s_ScannerCentredFileOutLongSwitch} <ScannerCentredOut>", $"The path for the scanner centred data out.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a scanner centred output file path.")
                .Accepts(x => x.RegularExpression(s_CsvFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            // Without IsRequired an absent switch leaves Value() null, which the later checks
            // treat as not given.
            CommandOption cameraTrajectoryFileOption = app
                .Option($"{s_CameraTrajectoryFileShortSwitch}|{s_CameraTrajectoryFileLongSwitch} <CameraTrajFile>", $"The camera trajectory file.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_TxtFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            CommandOption imageListFileOption = app
                .Option($"{s_ImageListFileShortSwitch}|{s_ImageListFileLongSwitch} <ImageListFile>", $"The image list file.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_TxtFileExtensionRegex))
                .Accepts(x => x.ExistingFile());

            CommandOption cameraCentredFileOutOption = app
                .Option($"{s_CameraCentredFileOutShortSwitch}|{s_CameraCentredFileOutLongSwitch} <CameraCentredOut>", $"The path for the camera centred data out.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_CsvFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            CommandOption alignmentOption = app
                .Option($"{s_AlignmentFileOutShortSwitch}|{s_AlignmentFileOutLongSwitch} <AlignmentInfoOut>", $"The path for the alignment information output file.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_JsonFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            CommandOption rphOutOption = app
                .Option($"{s_RPHFileOutShortSwitch}|{s_RPHFileOutLongSwitch} <RPHOut>", $"The path for the roll/pitch/heading output file.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_CsvFileExtensionRegex))
                .Accepts(x => x.LegalFilePath()); 

            // These options parse their text as double; an unparsable value ends parsing with
            // false, through either Execute's result or the catch below.
            CommandOption<double> leverArmXOption = app
                .Option<double>($"{s_LeverArmXShortSwitch}|{s_LeverArmXLongSwitch} <LeverArmX>", $"The Lever Arm X value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption<double> leverArmYOption = app
                .Option<double>($"{s_LeverArmYShortSwitch}|{s_LeverArmYLongSwitch} <LeverArmY>", $"The Lever Arm Y value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption<double> leverArmZOption = app
                .Option<double>($"{s_LeverArmZShortSwitch}|{s_LeverArmZLongSwitch} <LeverArmZ>", $"The Lever Arm Z value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption<double> rollOffsetOption = app
                .Option<double>($"{s_RollOffsetShortSwitch}|{s_RollOffsetLongSwitch} <RollOffset>", $"The roll offset value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption<double> pitchOffsetOption = app
                .Option<double>($"{s_PitchOffsetShortSwitch}|{s_PitchOffsetLongSwitch} <PitchOffset>", $"The pitch offset value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption<double> headingOffsetOption = app
                .Option<double>($"{s_HeadingOffsetShortSwitch}|{s_HeadingOffsetLongSwitch} <HeadingOffset>", $"The heading offset value.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue);

            CommandOption trustedStorageFolderOption = app
                .Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>", $"The location of the licensing trusted storage.", McMaster.Extensions.CommandLineUtils.CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // The callback runs only when parsing and validation succeed and no help was shown, so
            // this flag tells a real run apart from a help request, which also makes Execute
            // return 0.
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
                    return false;
                }

                // The zero calibration exists before the setters below, so every field has a
                // defined value.
                m_CalibrationInfo = CalibrationInfo.CreateZeroCalibration();

                m_ZebTrajectoryFile = zebTrajectoryFileOption.Value();
                m_CameraTrajectoryFile = cameraTrajectoryFileOption.Value();
                m_ImageListFile = imageListFileOption.Value();
                m_ImageFolder = imageFolderOption.Value();

                m_ScannerCenteredFileOut = scannerCentredFileOutOption.Value();
                m_CameraCenteredFileOut = cameraCentredFileOutOption.Value();
                m_AlignmentInfoFileOut = alignmentOption.Value();
                m_RPHFileOut = rphOutOption.Value();

                // ParsedValue is 0.0 for an absent switch, so "-x 0.05" alone gives a lever arm of
                // (0.05, 0, 0) and zero offsets.
                m_CalibrationInfo.LeverArmX = leverArmXOption.ParsedValue;
                m_CalibrationInfo.LeverArmY = leverArmYOption.ParsedValue;
                m_CalibrationInfo.LeverArmZ = leverArmZOption.ParsedValue;
                m_CalibrationInfo.RollOffset = rollOffsetOption.ParsedValue;
                m_CalibrationInfo.PitchOffset = pitchOffsetOption.ParsedValue;
                m_CalibrationInfo.HeadingOffset = headingOffsetOption.ParsedValue;

                m_TrustedStorageFolder = trustedStorageFolderOption.Value();

                // A second pass over the paths; if a path fails here, the logger messages are the
                // only report.
                return AllArgPathsAreValid();
            }
            catch(Exception e)
            {
                // Exceptions from parsing or from the path checks become a single stderr line and
                // a false result.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks run in argument order and stop at the first failure, so each run logs only one
        /// bad path. The ZEB trajectory, image folder and scanner-centred output are checked
        /// unconditionally, most others only when non-empty.
        /// </summary>
        private bool AllArgPathsAreValid()
        {
            if (!FilePathIsValid(m_ZebTrajectoryFile))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_CameraTrajectoryFile) && !FilePathIsValid(m_CameraTrajectoryFile))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_CameraTrajectoryFile) && !FilePathIsValid(m_ImageListFile))
            {
                return false;
            }

            if (!DirectoryPathIsValid(m_ImageFolder))
            {
                return false;
            }

            if (!FilePathIsValid(m_ScannerCenteredFileOut))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_CameraCenteredFileOut) && !FilePathIsValid(m_CameraCenteredFileOut))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_AlignmentInfoFileOut) && !FilePathIsValid(m_AlignmentInfoFileOut))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_RPHFileOut) && !FilePathIsValid(m_RPHFileOut))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_TrustedStorageFolder) && !DirectoryPathIsValid(m_TrustedStorageFolder))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A path must be fully qualified to pass, so "images" fails, and on Windows so does the
        /// drive-relative "C:images" even though it is rooted.
        /// </summary>
        private bool DirectoryPathIsValid(string directoryPath)
        {
            if (!Path.IsPathFullyQualified(directoryPath))
            {
                m_Logger.Error("Directory path '" + directoryPath + "' is not fully qualified.");
                return false;
            }
            
            if (!Path.IsPathRooted(directoryPath))
            {
                m_Logger.Error("Directory path '" + directoryPath + "' is not rooted.");
                return false;
            }
            
            // Only characters are checked; the directory itself is not touched here.
            if (directoryPath.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                m_Logger.Error("Directory path '" + directoryPath + "' contains invalid path characters.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rules as DirectoryPathIsValid, plus a check of the last segment against the
        /// file-name set, which on Windows also bans characters such as '*' and '?' that the path
        /// check lets through.
        /// </summary>
        private bool FilePathIsValid(string filePath)
        {
            if (!Path.IsPathFullyQualified(filePath))
            {
                m_Logger.Error("File path '" + filePath + "' is not fully qualified.");
                return false;
            }

            if (!Path.IsPathRooted(filePath))
            {
                m_Logger.Error("File path '" + filePath + "' is not rooted.");
                return false;
            }

            if (filePath.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                m_Logger.Error("File path '" + filePath + "' contains invalid path characters.");
                return false;
            }
            
            if (Path.GetFileName(filePath).IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                m_Logger.Error("File path '" + filePath + "' has file name containing invalid name characters.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates to the base overload, passing the release date of the build, and returns its
        /// result and message unchanged.
        /// </summary>
        private bool CheckLicensing(out string errorMessage)
        {
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        /// <summary>
        /// Passes every parsed field straight to ConnectAlign, so optional paths may still be null
        /// here and the calibration holds whatever the options gave.
        /// </summary>
        private int DoAlignment(out string message)
        {
            bool alignmentResult = ZebDiscoveryImageMatcher.ConnectAlign(
                    m_ZebTrajectoryFile,
                    m_CameraTrajectoryFile,
                    m_ImageListFile,
                    m_ImageFolder,
                    m_ScannerCenteredFileOut,
                    m_CameraCenteredFileOut,
                    m_AlignmentInfoFileOut,
                    m_RPHFileOut,
                    m_CalibrationInfo,
                    out double fitScore,
                    out message);
            // On failure the library message gets an "Alignment failure: " prefix and code 1; on
            // success it is replaced by a summary built from fitScore and the code is 0.
            if (!alignmentResult)
            {
                message = "Alignment failure: " + message;
                return 1;
            }
            else
            {
                message = MatcherHelpers.SuccessfulAlignment(fitScore);
                return 0;
            }
        }
    }
}
