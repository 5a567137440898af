/*
 * Command-line tool that applies the transform in a .json file to up to five kinds of 3D data
 * file: point cloud, trajectory, control points, detected points and image poses. Main runs three
 * stages in a fixed order: argument parsing into fields, a licence check, then a
 * TransformFileDataProcessor that is given the collected paths. A stage that reports failure ends
 * the run through ExitWithError, and no later stage runs. ParseCommandLine fills the fields that
 * ProcessData reads, so it must succeed before processing starts.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.Tools.TransformFileData.Common;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GarviTor.Tools.TransformFileData.Tool
{
    public class TransformFileDataTool : LicensedConsole
    {
        /// <summary>
        /// Each short/long pair is joined in ParseCommandLine into a template such as
        /// "-t|--transformFile &lt;TransformFile&gt;", so changing a constant changes the accepted
        /// switch.
        /// </summary>
        private const string s_TransformFilePathShortSwitch = "-t";
        private const string s_TransformFilePathLongSwitch = "--transformFile";
        private const string s_LaszFilePathShortSwitch = "-l";
        private const string s_LaszFilePathLongSwitch = "--laszFile";
        private const string s_TrajFilePathShortSwitch = "-j";
        private const string s_TrajFilePathLongSwitch = "--trajFile";
        private const string s_ControlPointFilePathShortSwitch = "-c";
        private const string s_ControlPointFilePathLongSwitch = "--controlPointFile";
        private const string s_DetectedPointsFilePathShortSwitch = "-d";
        private const string s_DetectedPointsFilePathLongSwitch = "--detectedPointsFile";
        private const string s_GsVisionFilePathShortSwitch = "-g";
        private const string s_GsVisionFilePathLongSwitch = "--gsVisionFile";
        private const string s_OutputDirectoryShortSwitch = "-o";
        private const string s_OutputDirectoryLongSwitch = "--outputDirectory";
        private const string s_TrustedStorageShortSwitch = "-n";
        private const string s_TrustedStorageLongSwitch = "--trustedStorage";

        private string m_TransformFilePath;
        /// <summary>
        /// Holds only the data-file options actually supplied, in the fixed order las/laz,
        /// trajectory, control point, detected points, gs-vision, so it may hold anywhere from zero
        /// to five paths.
        /// </summary>
        private List<string> m_DataFiles = new List<string>();
        /// <summary>
        /// Left null when the output option is omitted, and handed to the processor as null.
        /// </summary>
        private string m_OutputDirectory;
        private string m_TrustedStorageFolder;

        /// <summary>
        /// The base console is built with this tool's info object, which the inherited licensing
        /// and output members work from.
        /// </summary>
        public TransformFileDataTool()
            : base(new TransformFileDataInfo()) { }

        static void Main(string[] args)
        {
            TransformFileDataTool transformFileDataTool = new TransformFileDataTool();
            // A false result covers both bad arguments and a help request, since in both cases the
            // run stops before licensing.
            if (!transformFileDataTool.ParseCommandLine(args))
            {
                // An empty message is passed because argument problems are reported during
                // parsing, for example by the catch in ParseCommandLine.
                transformFileDataTool.ExitWithError("");
                return;
            }

            string errorMessage = "";
            // The licence check runs only after parsing succeeds; errorMessage is declared here
            // and reused by ProcessData below.
            if (!transformFileDataTool.CheckLicensing(out errorMessage))
            {
                transformFileDataTool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
                transformFileDataTool.ExitWithError("");
                return;
            }

            transformFileDataTool.WriteToStdOut("Appyling transforms to 3D data in files...");
            // On failure the processor's own error message becomes the exit message, unlike the
            // two earlier stages.
            if (!transformFileDataTool.ProcessData(out errorMessage))
            {
                transformFileDataTool.ExitWithError(errorMessage);
                return;
            }

            transformFileDataTool.Exit("Transform operations complete.");
        }

        private bool ParseCommandLine(string[] args)
        {
            // The release date is printed only when non-empty, while the fingerprint line below is
            // always printed.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            }
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            CommandLineApplication commandLineApplication = new CommandLineApplication();
            // Adds the standard help switches; when one is given the library prints help without
            // running the OnExecute handler below.
            commandLineApplication.HelpOption();
            commandLineApplication.Name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            commandLineApplication.Description = "Transform File Data Tool Version: " + ConsoleUtilites.TryGetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());

            // Only the transform file is required; both Accepts validators must pass, so the file
            // must exist and its name must match the .json extension pattern.
            CommandOption transformFilePathCommandOption = commandLineApplication
                .Option($"{s_TransformFilePathShortSwitch}|{s_TransformFilePathLongSwitch} <TransformFile>",
                    "The .json file containing the transform to be applied to the input data file(s).",
                    CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide a transform file.")
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex));

            // The data-file options are all optional, each checked for existence and for its own
            // extension pattern.
            CommandOption laszFilePathCommandOption = commandLineApplication
                .Option($"{s_LaszFilePathShortSwitch}|{s_LaszFilePathLongSwitch} <LaszFile>",
                    "The .las/.laz file containing the pointcloud to be transformed by the input transformation matrix.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex));

            CommandOption trajFilePathCommandOption = commandLineApplication
                .Option($"{s_TrajFilePathShortSwitch}|{s_TrajFilePathLongSwitch} <TrajFile>",
                    "The .txt/.gs-traj file containing the trajectory to be transformed by the input transformation matrix.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex));

            // Control point and detected points files are validated against the same extension
            // pattern.
            CommandOption controlPointFilePathCommandOption = commandLineApplication
                .Option($"{s_ControlPointFilePathShortSwitch}|{s_ControlPointFilePathLongSwitch} <ControlPointFile>",
                    "The file containing the control points to be transformed by the input transformation matrix.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex));

            CommandOption detectedPointsFilePathCommandOption = commandLineApplication
                .Option($"{s_DetectedPointsFilePathShortSwitch}|{s_DetectedPointsFilePathLongSwitch} <DetectedPointsFile>",
                    "The file containing the detected points to be transformed by the input transformation matrix.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSRefFileExtensionRegex));

            CommandOption gsVisionFilePathCommandOption = commandLineApplication
                .Option($"{s_GsVisionFilePathShortSwitch}|{s_GsVisionFilePathLongSwitch} <GsVisionFile>",
                    "The .gs-vision file containing the image poses to be transformed by the input transformation matrix.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.GSVisionFileExtensionRegex));

            // LegalFilePath only checks that the text is a valid path, so the directory need not
            // exist yet.
            CommandOption outputDirectoryCommandOption = commandLineApplication
                .Option($@"{s_OutputDirectoryShortSwitch}|{s_OutputDirectoryLongSwitch} <OutputDirectory>",
                    $"[OPTIONAL] The directory into which the modified data files will be saved (if no directory is specified, then the existing files will be overwritten with transformed data).",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.LegalFilePath());

            // Unlike the output option, this one must name a directory that already exists.
            CommandOption licensingCommandOption = commandLineApplication
                .Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>", "The location of the licensing trusted storage.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // Stays false unless the library actually reaches the execute handler, which lets a
            // help-only run be told apart from a parsed run even though both return 0.
            var gotValues = false;
            commandLineApplication.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                // A non-zero result from Execute means the library rejected the arguments.
                if (commandLineApplication.Execute(args) != 0)
                {
                    return false;
                }

                // Reached with a zero result but no handler call, as when help was shown; treated
                // as a stop.
                if (!gotValues)
                {
                    return false;
                }

                m_TransformFilePath = transformFilePathCommandOption.Value();

                // The order of these checks fixes the order of paths in m_DataFiles, which is the
                // order the processor receives them.
                if (laszFilePathCommandOption.HasValue()) m_DataFiles.Add(laszFilePathCommandOption.Value());
                if (trajFilePathCommandOption.HasValue()) m_DataFiles.Add(trajFilePathCommandOption.Value());
                if (controlPointFilePathCommandOption.HasValue()) m_DataFiles.Add(controlPointFilePathCommandOption.Value());
                if (detectedPointsFilePathCommandOption.HasValue()) m_DataFiles.Add(detectedPointsFilePathCommandOption.Value());
                if (gsVisionFilePathCommandOption.HasValue()) m_DataFiles.Add(gsVisionFilePathCommandOption.Value());

                // HasValue is tested so that an absent option leaves the field explicitly null.
                m_OutputDirectory = outputDirectoryCommandOption.HasValue() ? outputDirectoryCommandOption.Value() : null;
                m_TrustedStorageFolder = licensingCommandOption.Value();
                return true;
            }
            catch (Exception e)
            {
                // Exceptions raised while parsing are reported here as argument errors instead of
                // escaping Main.
                WriteToStdErr("Command Line argument error: " + e.Message);
                return false;
            }
        }

        private bool CheckLicensing(out string errorMessage)
        {
            // Forwards the release date to the base class overload, which does the licence check.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool ProcessData(out string errorMessage)
        {
            // WriteToStdOut is passed as the progress callback, so the processor's messages go to
            // the same console output as this tool's.
            var processor = new TransformFileDataProcessor(
                m_TransformFilePath,
                m_DataFiles,
                m_OutputDirectory,
                WriteToStdOut);

            return processor.Process(out errorMessage);
        }
    }
}
