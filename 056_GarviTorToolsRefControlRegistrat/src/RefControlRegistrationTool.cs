using GarviTor.Tools.Registration.ToolCommon;
using GarviTor.Tools.RefControlReg.Common;
using McMaster.Extensions.CommandLineUtils;
using System;

namespace GarviTor.Tools.RefControlRegistration.Tool
{
    /// <summary>
    /// RefControlRegistration tool
    /// </summary>
    public class RefControlRegistrationTool : RegistrationToolBase
    {
        /// <summary>
        /// Short switch for the control point file input option
        /// </summary>
        private const string s_ControlPointFileInShortSwitch = @"-c";

        /// <summary>
        /// Long switch for the control point file input option
        /// </summary>
        private const string s_ControlPointFileInLongSwitch = @"--controlPointsIn";

        /// <summary>
        /// Short switch for the point cloud file input option
        /// </summary>
        private const string s_PointCloudFileShortSwitch = @"-p";

        /// <summary>
        /// Long switch for the point cloud file input option
        /// </summary>
        private const string s_PointCloudFileLongSwitch = @"--pointcloudIn";

        /// <summary>
        /// Command line option for the control point file to be loaded
        /// </summary>
        private CommandOption? m_ControlPointFileInOption;

        /// <summary>
        /// Command line option for the point cloud file to be loaded
        /// </summary>
        private CommandOption? m_PointCloudFileOption;

        /// <summary>
        /// The control point file to be loaded
        /// </summary>
        private string m_ControlPointFileIn = null!;
        
        /// <summary>
        /// The point cloud file to be loaded
        /// </summary>
        private string m_PointCloudFile = null!;

        /// <summary>
        /// Main entry point for the RefControlRegistration tool
        /// </summary>
        /// <param name="args">command line arguments</param>
        static void Main(string[] args)
        {
            // Parsing, validation and the call to ProcessData all run inside RunCommandLine.
            new RefControlRegistrationTool()
                .RunCommandLine(args);
        }

        /// <summary>
        /// Parse required options for RefControlRegistrationTool.
        /// </summary>
        protected override void ConfigureRequiredCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "",
            string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // Add the switch for specifying the control point file to be loaded as input
            m_ControlPointFileInOption = m_CommandLineParser.Option($"{s_ControlPointFileInShortSwitch}|{s_ControlPointFileInLongSwitch} <ControlPointFileIn>",
                    "The control point file.",
                    CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide a control point file path.")
                .Accepts(x => x.ExistingFile());

            // Add the switch for specifying the point cloud to be loaded as input
            m_PointCloudFileOption = m_CommandLineParser.Option($"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>",
                    "The point cloud file to process.",
                    CommandOptionType.SingleValue)
                .IsRequired(errorMessage: "You must provide a point cloud file path.")
                .Accepts(x => x.RegularExpression(@".*\.(las|LAS|laz|LAZ)$"))
                .Accepts(x => x.ExistingFile());

            // Registered only after this tool's two required switches have been added, so they are
            // set up before the options that the base class adds.
            base.ConfigureRequiredCommonCommandLineParser();
        }

        /// <summary>
        /// Parse optional options for RefControlRegistrationTool.
        /// </summary>
        protected override void ConfigureOptionalCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "",
            string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // Adds no optional switches of its own and only forwards to the base class.
            base.ConfigureOptionalCommonCommandLineParser();
        }

        /// <summary>
        /// Any additional command line options can be handled here
        /// </summary>
        /// <param name="args">command line arguments</param>
        /// <returns>If no errors occurred, return true; otherwise return false.</returns>
        protected override bool ParseCommandLine(string[] args)
        {
            try
            {
                // A false result from the base parse means the parser has already rejected the
                // arguments; the two fields then stay unassigned, and returning false stops the
                // run before ProcessData reads them.
                if (!base.ParseCommandLine(args))
                {
                    return false;
                }

                // Both options are marked required and must name an existing file, so after a
                // successful base parse each Value() holds a path, which is why the null-forgiving
                // operators are used here.
                m_ControlPointFileIn = m_ControlPointFileInOption!.Value()!;
                m_PointCloudFile = m_PointCloudFileOption!.Value()!;

            }
            catch (Exception e)
            {
                // Any exception raised while reading the options is reported on stderr and turned
                // into a false result, so a bad argument ends the run with a message instead of an
                // unhandled exception.
                WriteToStdErr($"Command Line argument error: {e.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Perform RefControlRegistration operation using details that are already provided at this stage.
        /// </summary>
        /// <param name="errorMessage">out string errorMessage will be filled in in any error case.</param>
        /// <returns>If no errors occurred, return true; otherwise return false.</returns>
        protected override bool ProcessData(out string errorMessage)
        {
            // The point cloud and control point paths come from this tool's switches, while the
            // trajectory, diagnostics, mount, threshold and output paths come from fields that the
            // base class fills in while parsing.
            ControlPointRegistration controlPointRegistration =
                new ScanToCpsControlPointRegistration(
                    m_PointCloudFile,
                    m_ControlPointFileIn,
                    m_ZebTrajectoryFile,
                    m_DiagnosticsFilePath,
                    m_DotGarvitorFileIn,
                    m_MountDetails,
                    m_MatchThreshold,
                    m_RegisteredPointcloudFilePath,
                    ProgressUpdater,
                    m_RegisteredTrajectoryFilePath,
                    ""
                );
            // The success flag and any error message from registration are passed straight back to
            // the caller.
            return controlPointRegistration.Register(out errorMessage);
        }
    }
}
