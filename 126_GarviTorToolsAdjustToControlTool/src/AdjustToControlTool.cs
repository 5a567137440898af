/*
 * Runs adjust-to-control from the command line. The constructor registers switches and file
 * options. Parsing sets the rigid, non-rigid and skip-viewer flags and the input paths, and it can
 * also take the method, scanner type, survey file and reference point type from an optional
 * configuration output file. Those fields are then read by the resource check and by the
 * post-survey step, which runs rigid, then non-rigid, and finally writes the viewer and dashboard
 * files.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.Tools.AdjustToControl.ToolCommon;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Reflection;
using static GarviTor.Tools.AdjustToControl.Common.A2CUtilities;

namespace GarviTor.Tools.AdjustToControl.Tool
{
    public class AdjustToControlTool : AdjustToControlToolBase
    {
        /// <summary>
        /// Each short and long pair is joined with a bar into one option template in the
        /// constructor, so both spellings reach the same CommandOption.
        /// </summary>
        private const string s_DoRigidShortSwitch = "-r";
        private const string s_DoRigidLongSwitch = "--rigid";
        private const string s_DoNonRigidShortSwitch = "-f";
        private const string s_DoNonRigidLongSwitch = "--nonRigid";
        private const string s_HorizonCalibrationFileInShortSwitch = "-l";
        private const string s_HorizonCalibrationFileInLongSwitch = "--horizonCalIn";
        private const string s_ParameterOverrideFileInShortSwitch = "-a";
        private const string s_ParameterOverrideFileInLongSwitch = "--paramOverrideIn";
        private const string s_GlobalStateFileInShortSwitch = "-b";
        private const string s_GlobalStateFileInLongSwitch = "--globalStateIn";
        private const string s_SkipViewerFilesLongSwitch = "--skipViewerFiles";
        private const string s_SkipViewerFilesShortSwitch = "-svf";

        private bool m_DoRigidA2C;
        private bool m_DoNonRigidA2C;
        private bool m_SkipViewerFiles;
        private string m_HorizonCalibrationFileIn;
        private string m_ParameterOverrideFile;
        private string m_GlobalStateFileIn;

        private readonly CommandOption m_DoRigidA2COption;
        private readonly CommandOption m_DoNonRigidA2COption;
        private readonly CommandOption m_SkipViewerFilesOption;
        private readonly CommandOption m_HorizonCalibrationFileOption;
        private readonly CommandOption m_ParameterOverrideFileOption;
        private readonly CommandOption m_GlobalStateFileOption;

        /// <summary>
        /// The parser's name comes from the executing assembly's name, and its description includes
        /// that assembly's informational version.
        /// </summary>
        public AdjustToControlTool() : base(new AdjustToControlToolInfo())
        {
            m_CommandLineParser.Name = Assembly.GetExecutingAssembly().GetName().Name;
            m_CommandLineParser.Description = "Adjust To Control Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // NoValue options take no argument, so only their presence counts, and HasValue
            // reports whether the switch was given.
            m_DoRigidA2COption = m_CommandLineParser.Option($"{s_DoRigidShortSwitch}|{s_DoRigidLongSwitch} <PerformRigidA2C>", "Include switch (no parameters) to perform rigid adjust-to-control.", CommandOptionType.NoValue);
            m_DoNonRigidA2COption = m_CommandLineParser.Option($"{s_DoNonRigidShortSwitch}|{s_DoNonRigidLongSwitch} <PerformNonRigidA2C>", "Include switch (no parameters) to perform non-rigid adjust-to-control.", CommandOptionType.NoValue);
            m_SkipViewerFilesOption = m_CommandLineParser.Option($"{s_SkipViewerFilesShortSwitch}|{s_SkipViewerFilesLongSwitch} <SkipViewerFiles>", "Include switch (no parameters) to skip generation of viewer files.", CommandOptionType.NoValue);
            // Two Accepts rules apply: the value must match the regex ending in
            // horizon_calib.yaml, and it must name an existing file.
            m_HorizonCalibrationFileOption = m_CommandLineParser.Option($"{s_HorizonCalibrationFileInShortSwitch}|{s_HorizonCalibrationFileInLongSwitch} <HorizonCalFileIn>", "The calibration file for the Horizon scanner (horizon_calib.yaml).", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression("(.*?)(horizon_calib.yaml)$"))
                .Accepts(x => x.ExistingFile());
            m_ParameterOverrideFileOption = m_CommandLineParser.Option($"{s_ParameterOverrideFileInShortSwitch}|{s_ParameterOverrideFileInLongSwitch} <ParamOverrideFileIn>", "The yaml file containing the parameter override values (if used).", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile());
            m_GlobalStateFileOption = m_CommandLineParser.Option($"{s_GlobalStateFileInShortSwitch}|{s_GlobalStateFileInLongSwitch} <GlobalStateFileIn>", "The global state file.", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingFile());
        }

        /// <summary>
        /// Builds the tool, which registers all the options, and hands the raw arguments to
        /// RunCommandLine.
        /// </summary>
        static void Main(string[] args)
        {
            var program = new AdjustToControlTool();
            program.RunCommandLine(args);
        }

        protected override bool ParseCommandLineArguments(string[] args)
        {
            try
            {
                // The base parse runs first, so fields it sets, such as m_A2CConfigOutputFileIn
                // and m_DotGarvitorFileIn, are ready for the reads below.
                if (!base.ParseCommandLineArguments(args))
                {
                    return false;
                }

                // The switch flags are set before the configuration file is read, so the file can
                // only turn a method on. For example, with -r given and a file saying NonRigid,
                // both flags end up true.
                m_DoRigidA2C = m_DoRigidA2COption.HasValue();
                m_DoNonRigidA2C = m_DoNonRigidA2COption.HasValue();
                m_SkipViewerFiles = m_SkipViewerFilesOption.HasValue();

                if (!ReadFromA2CConfigOutputFile(m_A2CConfigOutputFileIn, out string errorMessage))
                {
                    WriteToStdErr(errorMessage);
                    return false;
                }

                // These option values are taken as given, so an option left out leaves its field
                // without a path, which the IsNullOrEmpty check below catches for the global state
                // file.
                m_DatasetName = m_DatasetNameOption.Value();
                m_HorizonCalibrationFileIn = m_HorizonCalibrationFileOption.Value();
                m_ParameterOverrideFile = m_ParameterOverrideFileOption.Value();
                m_GlobalStateFileIn = m_GlobalStateFileOption.Value();

                // This check comes after the configuration file is read, so non-rigid chosen
                // through the file also needs the .garvitor and global state files.
                if (m_DoNonRigidA2C && (string.IsNullOrEmpty(m_DotGarvitorFileIn) || string.IsNullOrEmpty(m_GlobalStateFileIn)))
                {
                    WriteToStdErr(".garvitor and global state files are required to perform non-rigid adjust-to-control.");
                    return false;
                }

                // This runs after the configuration file may have set m_MountDetails.ScannerType,
                // so it sees that value.
                CheckScannerTypeAndParseMountDetails();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown during parsing is reported as a command line error and
                // makes the parse fail.
                WriteToStdErr($"Command Line argument error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// The empty check reads m_A2CConfigOutputFileIn rather than filePath. At the only call
        /// these hold the same value, and with no file given it succeeds with an empty message and
        /// changes nothing.
        /// </summary>
        private bool ReadFromA2CConfigOutputFile(string filePath, out string errorMessage)
        {
            if (string.IsNullOrEmpty(m_A2CConfigOutputFileIn))
            {
                errorMessage = "";
                return true;
            }
            if (!A2CConfigOutputFile.IsAValidFile(filePath, out A2CConfigOutputFile config, out errorMessage))
            {
                return false;
            }
            // A valid file whose results say not to continue stops the run with an abort message.
            if (!config.Results.Continue)
            {
                errorMessage = "The user chose to abort the process.";
                return false;
            }
            // Methods other than Rigid and NonRigid leave both flags as the switches set them.
            switch (config.Results.Method)
            {
                case A2CMethod.Rigid:
                    m_DoRigidA2C = true;
                    break;
                case A2CMethod.NonRigid:
                    m_DoNonRigidA2C = true;
                    break;
            }
            // These values replace any scanner type, survey file path or reference point type
            // already held.
            m_MountDetails.ScannerType = config.Results.ScannerType;
            m_SurveyFileIn = config.Results.SurveyFilePath;
            m_ReferencePointType = config.Results.ControlPointCaptureType;
            return true;
        }

        protected override bool PreprocessingCheck(out string errorMessage)
        {
            errorMessage = "";
            // Resources are checked only for the methods selected. With neither selected, this
            // returns true with an empty message.
            if (m_DoRigidA2C && !m_Processor.CheckForRigidA2CResources(out errorMessage))
                return false;
            if (m_DoNonRigidA2C && !m_Processor.CheckForNonRigidA2CResources(out errorMessage))
                return false;
            return true;
        }

        protected override bool PostSurveyFileProcessing(out string errorMessage)
        {
            errorMessage = "";
            var trajectoryFile = "";

            // With no method selected there is nothing to run, and this counts as success.
            if (!m_DoRigidA2C && !m_DoNonRigidA2C)
            {
                return true;
            }
            // Rigid runs before non-rigid, and both write into the same trajectoryFile. If
            // rigid fails, non-rigid is not attempted.
            if (m_DoRigidA2C && !m_Processor.RunRigidAdjustToControl(m_OutputFolder, out trajectoryFile, out errorMessage))
            {
                return false;
            }
            // When both methods run, non-rigid overwrites trajectoryFile, so the viewer files are
            // built from the non-rigid output.
            if (m_DoNonRigidA2C)
            {
                if (!m_Processor.RunNonRigidAdjustToControl(m_DotGarvitorFileIn, m_HorizonCalibrationFileIn, m_ParameterOverrideFile, m_GlobalStateFileIn, m_OutputFolder, m_TrustedStorageFolder, out trajectoryFile, out errorMessage))
                {
                    return false;
                }
                // The skip switch only has an effect here. A rigid-only run still writes viewer
                // and dashboard files even when --skipViewerFiles is given.
                if (m_SkipViewerFiles)
                {
                    return true;
                }
            }
            // The method passed is Rigid whenever rigid was selected, including runs where
            // non-rigid also ran and produced trajectoryFile.
            if (!m_Processor.WriteViewerAndDashboardFiles(trajectoryFile, m_OutputFolder, m_DatasetName, m_DoRigidA2C ? A2CMethod.Rigid : A2CMethod.NonRigid, out errorMessage))
            {
                return false;
            }
            return true;
        }
    }
}
