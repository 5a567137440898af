/*
 * Packages point cloud data into an .e57 file from the command line, under a license check. The
 * input is either a single .las/.laz file or a .gs-static file, with optional trajectory, vision
 * and sensor details. Main runs the steps in a fixed order: work out a version string, parse and
 * validate the arguments into m_Settings, check the license, then hand the settings to
 * E57Processor. ParseCommandLine fills m_Settings and ProcessData passes it on, so parsing has to
 * succeed first. Each failed step stops the run through ExitWithError and never reaches the later
 * steps.
 */
using System;
using GarviTor.Tools.DataCleaning.Tool;
using McMaster.Extensions.CommandLineUtils;
using McMaster.Extensions.CommandLineUtils.Validation;

using GarviTor.General.ConsoleApplications;
using GarviTor.General.Extensions;
using GarviTor.General.FileHandling;

using GarviTor.Tools.e57.Common;
using GarviTor.Licensing.Utilities;

using GarviTor.Licensing;

// ReSharper disable once CheckNamespace
namespace GarviTor.Tools.DataCleaning.Tool
{
    public class E57Tool : LicensedConsole
    {
        /// <summary>
        /// Each option has a short and a long switch; ParseCommandLine joins them as "short|long"
        /// templates, so editing a constant changes what the command line accepts.
        /// </summary>
        private const string s_PointCloudInShortSwitch = "-l";
        private const string s_PointCloudInLongSwitch = "--lazFile";
        private const string s_LazInfoInShortSwitch = "-f";
        private const string s_LazInfoInLongSwitch = "--lazSetInfo";
        private const string s_TrajectoryInShortSwitch = "-j";
        private const string s_TrajectoryInLongSwitch = "--trajFile";
        private const string s_GsVisionInShortSwitch = "-g";
        private const string s_GsVisionInLongSwitch = "--gsVisionFile";
        private const string s_NthImageSubsampleShortSwitch = "-s";
        private const string s_NthImageSubsampleLongSwitch = "--nthImageSubsample";
        private const string s_PointCloudSubsampleShortSwitch = "-p";
        private const string s_PointCloudSubsampleLongSwitch = "--pointCloudSubsample";
        private const string s_SensorVendorShortSwitch = "-v";
        private const string s_SensorVendorLongSwitch = "--sensorVendor";
        private const string s_SensorModelShortSwitch = "-m";
        private const string s_SensorModelLongSwitch = "--sensorModel";
        private const string s_SensorSerialNumberShortSwitch = "-n";
        private const string s_SensorSerialNumberLongSwitch = "--sensorSerialNumber";
        private const string s_OutputAsStructuredShortSwitch = "-t";
        private const string s_OutputAsStructuredLongSwitch = "--structured";
        private const string s_ComputePointNormalsShortSwitch = "-c";
        private const string s_ComputePointNormalsLongSwitch = "--computePointNormals";
        private const string s_NearestNeighbourCountShortSwitch = "-k";
        private const string s_NearestNeighbourCountLongSwitch = "--nearestNeighbourCount";
        private const string s_E57FileOutShortSwitch = "-e";
        private const string s_E57FileOutLongSwitch = "--e57File";

        /// <summary>
        /// A fresh settings object supplies the defaults that the help text prints as "Default:
        /// ..." and that stay in place for any optional value the user leaves out.
        /// </summary>
        private E57ProcessorSettings m_Settings = new E57ProcessorSettings();

        public E57Tool() : base(new E57ToolInfo())
        {

        }

        private static void Main(string[] args)
        {
            // The informational version is preferred; when it is null or empty, the formatted
            // assembly version is used instead.
            string version = ConsoleUtilites.GetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());
            if (string.IsNullOrEmpty(version))
                version = ConsoleUtilites.FormatVersion(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);

            E57Tool tool = new E57Tool();

            // The empty exit message is used because ParseCommandLine has already written its own
            // error or help output.
            if (!tool.ParseCommandLine(args, version))
            {
                tool.ExitWithError("");
                return;
            }

            // The license is checked only after the arguments are valid, so argument mistakes are
            // reported without a license check.
            if (!tool.CheckLicensing(out string errorMessage))
            {
                tool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                tool.ExitWithError("");
                return;
            }

            tool.WriteToStdOut("Starting processing...");
            // The start time is taken just before processing, so the reported elapsed time leaves
            // out parsing and licensing.
            DateTime startTime = DateTime.Now;

            // The errorMessage from the license check is overwritten here by the processor's
            // message.
            if (!tool.ProcessData(out errorMessage, version))
            {
                tool.ExitWithError(errorMessage);
                return;
            }

            tool.Exit("Processing operation complete.. " + startTime.FormatProcessingTime("Elapsed time"));
        }
        private bool ParseCommandLine(string[] args, string version)
        {
            // The release date is printed only when it is set, but the licensing fingerprint is
            // always printed, even before any argument is checked.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));

            var app = new CommandLineApplication();
            app.HelpOption();
            app.Name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = "E57 Export Processor Version: " + version + Environment.NewLine + "Packages las files into an e57 file type.";


            // The extension regex runs first, then the existence check; ExistingFileOrEmpty lets
            // an empty value through, which is why the empty-value cases are checked by hand
            // further down.
            var pointCloud = app.Option($"{s_PointCloudInShortSwitch}|{s_PointCloudInLongSwitch} <PointCloudFileIn>",
                "(Optional) A single .laz/.las file containing the pointcloud to be be included in the output .e57 file (when not using lazSetInfo file).",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                    .Accepts(x => x.Satisfies<ExistingFileOrEmptyAttribute>("The point cloud input file does not exist"));

            var lazInfo = app.Option($"{s_LazInfoInShortSwitch}|{s_LazInfoInLongSwitch} <GsStaticFileIn>",
                "(Optional) The .gs-static file containing the metadata for multiple point clouds.",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.GSStaticFileExtensionRegex, "Invalid file extension, must be .gs-static"))
                    .Accepts(x => x.Satisfies<ExistingFileOrEmptyAttribute>("The Gs Static input file does not exist"));

            // IsRequired with false for allowing empty strings makes the output path mandatory and
            // non-empty, so m_Settings.E57FileOutPath has a value once parsing succeeds.
            var x_FileOut = app.Option($"{s_E57FileOutShortSwitch}|{s_E57FileOutLongSwitch} <e57FileOut>",
                "The .e57 file to be output",
                CommandOptionType.SingleValue)
                    .IsRequired(false, "You must provide a path with filename for the E57 output file.")
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.E57FileExtensionRegex, "Invalid file extension, must be .e57."))
                    .Accepts(x => x.LegalFilePath());

            var trajectory = app.Option($"{s_TrajectoryInShortSwitch}|{s_TrajectoryInLongSwitch} <TrajectoryFileIn>",
                "(Optional) The .gs-traj/.txt file containing the trajectory to be used for calculating the point normals.",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex, "Invalid file extension, must be .gs-traj or .txt"))
                    .Accepts(x => x.Satisfies<ExistingFileOrEmptyAttribute>("The trajectory input file does not exist"));

            var visionFile = app.Option($"{s_GsVisionInShortSwitch}|{s_GsVisionInLongSwitch} <GsVisionFileIn>",
                "(Optional) The .gs-vision file containing the position and orientation of the camera when each picture was taken during a scan.",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.RegularExpression(ConsoleUtilites.GSVisionFileExtensionRegex, $"Invalid file extension, must be .{FileTypeUtilities.GsVisionFileExtension}"))
                    .Accepts(x => x.Satisfies<ExistingFileOrEmptyAttribute>("The Gs Vision input file does not exist"));

            // The range rejects 0 and negative numbers; for example, n = 4 keeps 1 image in every
            // 4.
            var nthImageSubsample = app.Option<int>($"{s_NthImageSubsampleShortSwitch}|{s_NthImageSubsampleLongSwitch} <nthImageSubsample>",
                $"(Optional) Subsample the number of images contained in the .e57 file, e.g. input n to retain 1 in every n images. Default: {m_Settings.NthImageSubsample}",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.Range(1, int.MaxValue, $"The Nth Image Subsample must be above 0"));

            // The lower bound of 1 keeps the value positive, so the later cast to uint keeps the
            // number unchanged.
            var pointCloudSubsample = app.Option<int>(
                $"{s_PointCloudSubsampleShortSwitch}|{s_PointCloudSubsampleLongSwitch} <pointCloudSubsample>",
                $"(Optional) Subsample the number of points contained in the .e57 file, e.g. input n to retain 1 in every n points. Default: {m_Settings.PointCloudSubsample}",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.Range(1, int.MaxValue, $"The Point Cloud Subsample must be above 0"));

            var sensorVendor = app.Option($"{s_SensorVendorShortSwitch}|{s_SensorVendorLongSwitch} <sensorVendor>",
                "(Optional) The manufacturer of the scanner used to produce the scan in the input .laz file. Default: " + m_Settings.SensorVendor,
                CommandOptionType.SingleValue);

            var sensorModel = app.Option($"{s_SensorModelShortSwitch}|{s_SensorModelLongSwitch} <sensorModel>",
                "(Optional) The model of the scanner used to produce the scan in the input .laz file. Default: " + m_Settings.SensorModel,
                CommandOptionType.SingleValue);

            var sensorSerialNumber = app.Option($"{s_SensorSerialNumberShortSwitch}|{s_SensorSerialNumberLongSwitch} <sensorSerialNumber>",
                "(Optional) The serial number of the scanner used to produce the scan in the input .laz file. Default: " + m_Settings.SensorSerialNumber,
                CommandOptionType.SingleValue);

            // NoValue flags take no argument, so the switch being present is enough to turn the
            // setting on.
            var outputAsStructured = app.Option<bool>($"{s_OutputAsStructuredShortSwitch}|{s_OutputAsStructuredLongSwitch}",
                "(Optional) The points in the output e57 file should be split per image based on capture time.",
                CommandOptionType.NoValue);

            var computePointNormals = app.Option<bool>($"{s_ComputePointNormalsShortSwitch}|{s_ComputePointNormalsLongSwitch}",
                "(Optional) The surface normal at each point in the cloud should be included in the .e57 file.",
                CommandOptionType.NoValue);

            var nearestNeighbourCount = app.Option<int>($"{s_NearestNeighbourCountShortSwitch}|{s_NearestNeighbourCountLongSwitch} <nearestNeighbourCount>",
                $"(Optional) The number of nearest neighbours to use when computing point normals. Default: {m_Settings.NearestNeighbourCount}",
                CommandOptionType.SingleValue)
                    .Accepts(x => x.Range(1, int.MaxValue, $"The Nearest Neighbour Count must be above 0"));

            // gotValues turns true only if the OnExecute handler actually ran; a zero return from
            // Execute without it, as when only help is shown, still counts as a failed parse.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            // Any exception raised while parsing or validating is caught below and written to
            // stderr with its message.
            try
            {
                // Execute returns non-zero when a validator rejects a value, and the validator's
                // own message has already been printed.
                if (app.Execute(args) != 0 || !gotValues)
                    return false;

                string lazOrStaticError = "Command Line argument error: No .laz file or .gs-static file supplied";

                // Exactly one of the point cloud and .gs-static options must hold a non-empty
                // value. If neither is given, or both are given and both are empty, or only one is
                // given and it is empty, the run fails. If both hold values, it also fails. Giving
                // both with one empty is accepted: "-l a.laz -f ''" passes, and GsStaticFileIn is
                // stored as an empty string.
                if (!pointCloud.HasValue() && !lazInfo.HasValue())
                {
                    WriteToStdErr(lazOrStaticError);
                    return false;
                }

                if (pointCloud.HasValue() && lazInfo.HasValue())
                {
                    bool lazEmpty = string.IsNullOrEmpty(pointCloud.Value());
                    bool lazInfoEmpty = string.IsNullOrEmpty(lazInfo.Value());

                    if (lazEmpty && lazInfoEmpty)
                    {
                        WriteToStdErr(lazOrStaticError);
                        return false; // They were both empty values
                    }
                    else if (!lazEmpty && !lazInfoEmpty)
                    {
                        WriteToStdErr("Command Line argument error: Supply only a .gs-static or .laz file");
                        return false; // They were both not empty values
                    }
                }
                else if (pointCloud.HasValue() && string.IsNullOrEmpty(pointCloud.Value()) ||
                        lazInfo.HasValue() && string.IsNullOrEmpty(lazInfo.Value()))
                {
                    WriteToStdErr(lazOrStaticError);
                    return false;
                }
                // Value() on an option that was not supplied returns null, so an input path that
                // was not given is stored as null rather than an empty string.
                m_Settings.PointCloudFileInPath = pointCloud.Value();
                m_Settings.GsStaticFileIn = lazInfo.Value();
                m_Settings.TrajectoryFileIn = trajectory.Value();
                m_Settings.VisionFileInPath = visionFile.Value();

                // Numeric and sensor settings are overwritten only when given; otherwise the
                // defaults shown in the help text stay in place.
                if (nthImageSubsample.HasValue())
                    m_Settings.NthImageSubsample = nthImageSubsample.ParsedValue;

                if (pointCloudSubsample.HasValue())
                    m_Settings.PointCloudSubsample = (uint)pointCloudSubsample.ParsedValue;

                if (sensorVendor.HasValue())
                    m_Settings.SensorVendor = sensorVendor.Value();

                if (sensorModel.HasValue())
                    m_Settings.SensorModel = sensorModel.Value();

                if (sensorSerialNumber.HasValue())
                    m_Settings.SensorSerialNumber = sensorSerialNumber.Value();

                // These two are always assigned, so leaving a flag out sets the setting to false
                // whatever the default was.
                m_Settings.SplitPointCloudByTime = outputAsStructured.HasValue();
                m_Settings.ComputePointNormals = computePointNormals.HasValue();

                if (nearestNeighbourCount.HasValue())
                    m_Settings.NearestNeighbourCount = (uint)nearestNeighbourCount.ParsedValue;

                m_Settings.E57FileOutPath = x_FileOut.Value();

                return true;
            }
            catch (Exception ex)
            {
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Forwards the release date to the base-class overload, which fills errorMessage when the
        /// check fails.
        /// </summary>
        private bool CheckLicensing(out string errorMessage)
        {
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage, string version)
        {
            ProgressUpdater("Application version: " + version);

            // The processor receives the settings filled by ParseCommandLine and the base class's
            // logger; its result and error message go straight back to Main.
            E57Processor processor = new E57Processor(m_Settings, m_Logger);
            return processor.Process(out errorMessage);
        }
    }
}
