/*
 * Defines a command-line tool that takes point-cloud, voxel-map and trajectory file paths and runs
 * one of four processing modes. The constructor registers eleven file options, each checked by an
 * extension regex plus either an existing-file or a legal-path rule, and then finishes parser
 * setup. ParseOtherProperties copies each option's parsed value into a private property.
 * ProcessData tries the modes in a fixed order, and the first mode that claims the inputs decides
 * success or failure.
 */
using GarviTor.Tools.VoxelChangeMap.Common;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.Tools.VoxelMap.ToolCommon;
using GarviTor.General.ConsoleApplications;

namespace GarviTor.Tools.CAD2ScanVoxelChangeMap.Tool
{
    public partial class CAD2ScanVoxelChangeMapTool : VoxelMapToolBase
    {
        #region Command Line Switches

        /// <summary>
        /// Each short/long pair below is joined into one "short|long &lt;ValueName&gt;" template
        /// when the option is registered in the constructor.
        /// </summary>
        private const string s_ScanPointCloudFileShortSwitch = "-s";
        private const string s_ScanPointCloudFileLongSwitch = "--scanPointcloudIn";

        private const string s_ModelPointCloudFileShortSwitch = "-c";
        private const string s_ModelPointCloudFileLongSwitch = "--modelPointcloudIn";

        private const string s_ScanVoxelIndexMapFileInShortSwitch = "-i";
        private const string s_ScanVoxelIndexMapFileInLongSwitch = "--scanVoxelIndexMapIn";

        private const string s_ModelVoxelIndexMapFileInShortSwitch = "-j";
        private const string s_ModelVoxelIndexMapFileInLongSwitch = "--modelVoxelIndexMapIn";

        private const string s_ScanVoxelBinaryMapFileOutShortSwitch = "-t";
        private const string s_ScanVoxelBinaryMapFileOutLongSwitch = "--scanVoxelBinaryMapOut";

        private const string s_ScanVoxelIndexMapFileOutShortSwitch = "-u";
        private const string s_ScanVoxelIndexMapFileOutLongSwitch = "--scanVoxelIndexMapOut";

        private const string s_ModelVoxelBinaryMapFileOutShortSwitch = "-v";
        private const string s_ModelVoxelBinaryMapFileOutLongSwitch = "--modelVoxelBinaryMapOut";

        private const string s_ModelVoxelIndexMapFileOutShortSwitch = "-w";
        private const string s_ModelVoxelIndexMapFileOutLongSwitch = "--modelVoxelIndexMapOut";

        private const string s_ZebTrajectoryFileShortSwitch = "-z";
        private const string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

        private const string s_BuildCompleteJsonFileOutShortSwitch = "-b";
        private const string s_BuildCompleteJsonFileOutLongSwitch = "--buildCompleteDataJsonFileOut";

        private const string s_BuildCompleteTextFileOutShortSwitch = "-d";
        private const string s_BuildCompleteTextFileOutLongSwitch = "--buildCompleteDataTextFileOut";

        /// <summary>
        /// Matches only all-lower or all-upper extensions: "stats.json" and "stats.JSON" pass, but
        /// "stats.Json" is rejected.
        /// </summary>
        private const string s_JsonFileExtensionRegex = ".*\\.(json|JSON)$";
        #endregion

        #region Command Line Parameters
        /// <summary>
        /// Options are kept as fields so their values can be read once the command line has been
        /// parsed.
        /// </summary>
        private readonly CommandOption m_ScanPointCloudFileOption;
        private readonly CommandOption m_ModelPointCloudFileOption;
        private readonly CommandOption m_ScanVoxelIndexMapFileInOption;
        private readonly CommandOption m_ModelVoxelIndexMapFileInOption;
        private readonly CommandOption m_ScanVoxelMapBinaryFileOutOption;
        private readonly CommandOption m_ScanVoxelMapIndexFileOutOption;
        private readonly CommandOption m_ModelVoxelBinaryMapFileOutOption;
        private readonly CommandOption m_ModelVoxelIndexMapFileOutOption;
        private readonly CommandOption m_ZebTrajFileOption;
        private readonly CommandOption m_BuildCompleteDataJsonFileOutOption;
        private readonly CommandOption m_BuildCompleteDataTextFileOutOption;
        #endregion

        #region Properties
        /// <summary>
        /// These hold the raw option values; an option that was not given leaves its property null,
        /// which is why the code checks them with IsNullOrEmpty.
        /// </summary>
        private string ScanPointCloudFile { get; set; }
        private string ModelPointCloudFile { get; set; }
        private string ScanVoxelIndexMapFileIn { get; set; }
        private string ModelVoxelIndexMapFileIn { get; set; }
        private string ScanVoxelBinaryMapFileOut { get; set; }
        private string ModelVoxelBinaryMapFileOut { get; set; }
        private string ScanVoxelIndexMapFileOut { get; set; }
        private string ModelVoxelIndexMapFileOut { get; set; }
        private string ZebTrajectoryFile { get; set; }
        private string BuildCompleteDataJsonFileOut { get; set; }
        private string BuildCompleteDataTextFileOut { get; set; }
        #endregion

        /// <summary>
        /// Entry point of the executable.
        /// </summary>
        private static void Main(string[] args)
        {
            // Create an instance of this tool and run it in command line mode.
            var volumeCalculator = new CAD2ScanVoxelChangeMapTool();
            // Parsing, validation and the call into ProcessData are all driven through this
            // base-class call.
            volumeCalculator.RunCommandLine(args);
        }

        /// <summary>
        /// The base class receives the tool's info object. All options must be registered before
        /// ConfigureCommandLineParser runs at the end of the constructor.
        /// </summary>
        public CAD2ScanVoxelChangeMapTool() : base(new VoxelChangeMapToolInfo())
        {
            // Accepts only .las/.LAS/.laz/.LAZ names, and the file must already exist when the
            // arguments are validated.
            m_ScanPointCloudFileOption = m_CommandLineParser.Option($"{s_ScanPointCloudFileShortSwitch}" +
                $"|{s_ScanPointCloudFileLongSwitch} <ScanPointCloudFileIn>", "The scan point cloud file to process.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$").ExistingFile());
            // Uses the same LAS/LAZ extension and existence checks as the scan cloud.
            m_ModelPointCloudFileOption = m_CommandLineParser.Option($"{s_ModelPointCloudFileShortSwitch}" +
                $"|{s_ModelPointCloudFileLongSwitch} <ModelPointCloudFileIn>", "The model point cloud file to process.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a model point cloud file path.").Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$").ExistingFile());
            // Voxel index map inputs must be existing .ply/.PLY files.
            m_ScanVoxelIndexMapFileInOption = m_CommandLineParser.Option($"{s_ScanVoxelIndexMapFileInShortSwitch}" +
                $"|{s_ScanVoxelIndexMapFileInLongSwitch} <ScanVoxelIndexMapFileIn>", "The scan voxel index map file to process.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").ExistingFile());
            // Same .ply existence check as the scan index map input.
            m_ModelVoxelIndexMapFileInOption = m_CommandLineParser.Option($"{s_ModelVoxelIndexMapFileInShortSwitch}" +
                $"|{s_ModelVoxelIndexMapFileInLongSwitch} <ModelVoxelIndexMapFileIn>", "The model voxel index map file to process.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").ExistingFile());
            // Outputs use LegalFilePath instead of ExistingFile, so the path only has to be valid
            // and the file can be created later.
            m_ScanVoxelMapBinaryFileOutOption = m_CommandLineParser.Option($"{s_ScanVoxelBinaryMapFileOutShortSwitch}" +
                $"|{s_ScanVoxelBinaryMapFileOutLongSwitch} <ScanVoxelBinaryMapFileOut>", "The path of the scan voxel binary map output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").LegalFilePath());
            // The scan index map output follows the same .ply legal-path rule.
            m_ScanVoxelMapIndexFileOutOption = m_CommandLineParser.Option($"{s_ScanVoxelIndexMapFileOutShortSwitch}" +
                $"|{s_ScanVoxelIndexMapFileOutLongSwitch} <ScanVoxelIndexMapFileOut>", "The path of the scan voxel index map output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").LegalFilePath());
            // The model binary map output follows the same .ply legal-path rule.
            m_ModelVoxelBinaryMapFileOutOption = m_CommandLineParser.Option($"{s_ModelVoxelBinaryMapFileOutShortSwitch}" +
                $"|{s_ModelVoxelBinaryMapFileOutLongSwitch} <ModelVoxelBinaryMapFileOut>", "The path of the model voxel binary map output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").LegalFilePath());
            // The model index map output follows the same .ply legal-path rule.
            m_ModelVoxelIndexMapFileOutOption = m_CommandLineParser.Option($"{s_ModelVoxelIndexMapFileOutShortSwitch}" +
                $"|{s_ModelVoxelIndexMapFileOutLongSwitch} <ModelVoxelIndexMapFileOut>", "The path of the model voxel index map output file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$").LegalFilePath());
            // The trajectory extension pattern comes from a shared constant instead of an inline
            // regex.
            m_ZebTrajFileOption = m_CommandLineParser.Option($"{s_ZebTrajectoryFileShortSwitch}" +
                $"|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>", "The scan ZEB trajectory file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex).ExistingFile());
            // Statistics JSON output, restricted by s_JsonFileExtensionRegex.
            m_BuildCompleteDataJsonFileOutOption = m_CommandLineParser.Option($"{s_BuildCompleteJsonFileOutShortSwitch}" +
                $"|{s_BuildCompleteJsonFileOutLongSwitch} <BuildCompleteDataJsonFileOut>", "The path of the build completed statistics output JSON file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(s_JsonFileExtensionRegex).LegalFilePath());
            // Statistics text output must end in .txt or .TXT; mixed case such as ".Txt" fails.
            m_BuildCompleteDataTextFileOutOption = m_CommandLineParser.Option($"{s_BuildCompleteTextFileOutShortSwitch}" +
                $"|{s_BuildCompleteTextFileOutLongSwitch} <BuildCompleteDataTextFileOut>", "The path of the build completed statistics output text file.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(".*\\.(txt|TXT)$").LegalFilePath());
            // Runs last so the parser setup sees every option registered above.
            ConfigureCommandLineParser();
        }

        /// <summary>
        /// Value() gives the option's first value, or null when the switch was absent.
        /// </summary>
        protected override void ParseOtherProperties()
        {
            this.ScanPointCloudFile = this.m_ScanPointCloudFileOption.Value();
            this.ModelPointCloudFile = this.m_ModelPointCloudFileOption.Value();
            this.ScanVoxelIndexMapFileIn = this.m_ScanVoxelIndexMapFileInOption.Value();
            this.ModelVoxelIndexMapFileIn = this.m_ModelVoxelIndexMapFileInOption.Value();
            this.ScanVoxelBinaryMapFileOut = this.m_ScanVoxelMapBinaryFileOutOption.Value();
            this.ModelVoxelBinaryMapFileOut = this.m_ModelVoxelBinaryMapFileOutOption.Value();
            this.ScanVoxelIndexMapFileOut = this.m_ScanVoxelMapIndexFileOutOption.Value();
            this.ModelVoxelIndexMapFileOut = this.m_ModelVoxelIndexMapFileOutOption.Value();
            this.ZebTrajectoryFile = this.m_ZebTrajFileOption.Value();
            this.BuildCompleteDataJsonFileOut = this.m_BuildCompleteDataJsonFileOutOption.Value();
            this.BuildCompleteDataTextFileOut = this.m_BuildCompleteDataTextFileOutOption.Value();
        }

        /// <summary>
        /// Each DoIf method returns true when its mode applies to the given arguments, and its out
        /// flag is then the result. It returns false to let the next mode be tried. Because of this
        /// order, when inputs fit more than one mode, the earlier mode wins.
        /// </summary>
        protected override bool ProcessData(out string errorMessage)
        {
            //** ModelCloudOnlyProcessing
            if (DoIfModelCloudOnlyProcessing(out var bProcessingSuccessful, out errorMessage))
                return bProcessingSuccessful;
            //** ModelMapScanCloudProcessing
            if (DoIfModelMapScanCloudProcessing(out bProcessingSuccessful, out errorMessage))
                return bProcessingSuccessful;
            //** BothMapsProcessing
            if (DoIfBothMapsProcessing(out bProcessingSuccessful, out errorMessage))
                return bProcessingSuccessful;
            //** BothCloudsProcessing
            if (DoIfBothCloudsProcessing(out bProcessingSuccessful, out errorMessage))
                return bProcessingSuccessful;
            // errorMessage is overwritten by every call, so only a message left by the last check
            // (both clouds) can reach this point. Otherwise the generic message is used.
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = "Invalid combination of command line arguments.";
            // Reaching here means no mode accepted the arguments, which is reported as failure.
            return false;
        }

        /// <summary>
        /// Returns true if at least one statistics output path, JSON or text, was given. An empty
        /// string counts as not given.
        /// </summary>
        private bool AnyBuildCompleteFileDefined()
        {
            return !string.IsNullOrEmpty(this.BuildCompleteDataJsonFileOut) ||
                   !string.IsNullOrEmpty(this.BuildCompleteDataTextFileOut);
        }

    }
}
