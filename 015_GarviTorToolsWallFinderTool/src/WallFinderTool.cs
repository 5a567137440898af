/*
 * Command-line entry point for a tool that classifies the wall voxels of a scan point cloud. The
 * constructor registers four options on the inherited m_CommandLineParser and then calls
 * ConfigureCommandLineParser. Main builds the tool and parses the arguments. If parsing fails it
 * exits with an error; otherwise it calls ProcessData and exits with either that method's error
 * message or a completion message. ParseOtherProperties copies the option values into nullable
 * properties, which stay null when a switch is absent.
 */
#nullable enable

using GarviTor.Licensing.Utilities;
using GarviTor.Tools.VoxelMap.ToolCommon;
using GarviTor.Tools.WallVoxelFinder.Common;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.WallFinder.Tool
{
    /// <summary>
    /// Tool that classifies the wall voxels of a scan point cloud.
    /// </summary>
    public partial class WallFinderTool : VoxelMapToolBase
    {
        #region Command Line Configuration
    
        // Switches.
        private const string s_ScanPointCloudFileShortSwitch= "-c";
        private const string s_ScanPointCloudFileLongSwitch = "--scanPointcloudIn";
        private const string s_ZebTrajectoryFileShortSwitch = "-z";
        private const string s_ZebTrajectoryFileLongSwitch  = "--zebTrajIn";
        private const string s_StackCountShortSwitch = "-s";
        private const string s_StackCountLongSwitch  = "--stackCount";
        private const string s_VerticalThresholdShortSwitch = "-v";
        private const string s_VerticalThresholdLongSwitch  = "--verticalThreshold";

        // Options.
        private readonly CommandOption m_ScanPointCloudFileOption;
        private readonly CommandOption m_ZebTrajFileOption;
        private readonly CommandOption<uint> m_StackCountOption;
        private readonly CommandOption<double> m_VerticalThresholdOption;
        #endregion

        #region Target application properties
        /// <summary>
        /// Both file paths can be null, because neither file option is required.
        /// </summary>
        private string? ScanPointCloudFile { get; set; }
        private string? ZebTrajectoryFile { get; set; }

        /// <summary>
        /// Null means the switch was not given, which is different from an explicit 0.
        /// </summary>
        private uint? StackCount { get; set; }
        private double? VerticalThreshold { get; set; }
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WallFinderTool"/> class.
        /// </summary>
        public WallFinderTool() 
            : base(new WallVoxelFinderToolInfo())
        {
            // The path must end in las or laz written either all lower case or all upper case, so
            // "scan.Las" fails the pattern. It must also name an existing file.
            m_ScanPointCloudFileOption =
                m_CommandLineParser.Option($"{s_ScanPointCloudFileShortSwitch}|{s_ScanPointCloudFileLongSwitch} <ScanPointCloudFileIn>", 
                    "The scan point cloud file to process.", 
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a scan point cloud file path.")
                .Accepts(x => x.RegularExpression(@".*\.(las|LAS|laz|LAZ)$"))
                .Accepts(x => x.ExistingFile());

            // Same checks as the scan option, but the extension must be exactly txt or TXT.
            m_ZebTrajFileOption =
                m_CommandLineParser.Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>", 
                    "The scan ZEB trajectory file.", 
                    CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a ZEB trajectory file path.")
                .Accepts(x => x.RegularExpression(@".*\.(txt|TXT)$"))
                .Accepts(x => x.ExistingFile());

            // Typed as uint, so the parser reads the text as an unsigned integer and there is no
            // further range check.
            m_StackCountOption = m_CommandLineParser.Option<uint>(
                $"{s_StackCountShortSwitch}|{s_StackCountLongSwitch} <StackCount>",
                "The minimum number of voxels in any horizontal stack to be classified as a wall.",
                CommandOptionType.SingleValue);

            // Range(0.0, 0.5) limits accepted values to that span. For example, 0.3 passes and 0.6
            // is rejected.
            m_VerticalThresholdOption = m_CommandLineParser.Option<double>(
                    $"{s_VerticalThresholdShortSwitch}|{s_VerticalThresholdLongSwitch} <VerticalThreshold>",
                    "The threshold (0=vertical; 1=horizontal) to decide whether a surface is vertical. Values <= 0.5 accepted.",
                    CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0.0, 0.5));
            // Called only after all four options have been added to m_CommandLineParser.
            ConfigureCommandLineParser();
        }
        #endregion

        #region Command Line Processing
        private static void Main(string[] args)
        {
            WallFinderTool window = new();

            // Parse the command line. If we don't succeed, report the error and exit.
            if (!window.ParseCommandLine(args))
            {
                // Passes an empty message, so any details about the parse failure must come from
                // elsewhere.
                window.ExitWithError("");
            }
            else
            {
                window.WriteToStdOut("Starting cloud classification...");

                // Process the data.
                if (!window.ProcessData(out string errorMessage))
                {
                    // The return stops execution from reaching Exit, so no completion message
                    // follows a processing error.
                    window.ExitWithError(errorMessage);
                    return;
                }

                // Exit the program
                window.Exit("Classification operation complete.");
            }
        }

        /// <summary>
        /// Parses the command line.
        /// </summary>
        protected override void ParseOtherProperties()
        {
            ScanPointCloudFile = m_ScanPointCloudFileOption.Value();
            ZebTrajectoryFile = m_ZebTrajFileOption.Value();

            // The HasValue check leaves StackCount null when the switch is missing, rather than
            // storing the uint default of 0.
            StackCount = m_StackCountOption.HasValue() ? m_StackCountOption.ParsedValue : null;
            VerticalThreshold = m_VerticalThresholdOption.HasValue() ? m_VerticalThresholdOption.ParsedValue : null;
        }
        #endregion
    }
}
