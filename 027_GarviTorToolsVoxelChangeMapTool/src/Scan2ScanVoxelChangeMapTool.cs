/*
 * Runs a command-line tool that compares a reference scan with a comparison scan through voxel
 * maps, choosing one of four processing modes from the set of input and output files supplied. The
 * constructor registers file and flag options on the inherited parser. After parsing,
 * ParseOtherProperties copies the option values into properties and builds the change map
 * calculator. ProcessData then asks each mode guard in turn whether its required files are present
 * and its excluded files absent, and runs the first that matches. Each guard reports two things:
 * its return value says whether the combination matched, and processingSuccess carries the
 * calculator's own result.
 */
using McMaster.Extensions.CommandLineUtils;

using GarviTor.Tools.VoxelChangeMap.Common;
using GarviTor.Tools.VoxelMap.ToolCommon;

namespace GarviTor.Tools.VoxelChangeMap.Tool
{
    //***************************** Implementation of Scan2ScanVoxelChangeMapTool ********************************
    //************************************************************************************************************
    //************************************************************************************************************
    public class Scan2ScanVoxelChangeMapTool : VoxelMapToolBase
    {
        //********************************** Definition of program options constants *****************************

        //*************************************** reference point cloud file

        const string s_ReferencePointCloudFileShortSwitch = "-r";

        /// <summary>
        /// The constructor joins each short and long switch pair into one option template, such as
        /// "-r|--refPointcloudIn &lt;RefPointCloudFileIn&gt;", so either form selects the same
        /// option; changing one of these strings changes the public command line.
        /// </summary>
        const string s_ReferencePointCloudFileLongSwitch = "--refPointcloudIn";

        //*************************************** comparison point cloud file

        const string s_ComparisonPointCloudFileShortSwitch = "-c";

        const string s_ComparisonPointCloudFileLongSwitch = "--compPointcloudIn";

        //*************************************** reference voxel index map input file

        const string s_ReferenceVoxelIndexMapFileInShortSwitch = "-i";

        const string s_ReferenceVoxelIndexMapFileInLongSwitch = "--refVoxelIndexMapIn";

        //*************************************** comparison voxel index map input file

        const string s_ComparisonVoxelIndexMapFileInShortSwitch = "-j";

        const string s_ComparisonVoxelIndexMapFileInLongSwitch = "--compVoxelIndexMapIn";

        //*************************************** reference voxel binary map output file

        const string s_ReferenceVoxelBinaryMapFileOutShortSwitch = "-t";

        const string s_ReferenceVoxelBinaryMapFileOutLongSwitch = "--refVoxelBinaryMapOut";

        //*************************************** reference voxel index map output file

        const string s_ReferenceVoxelIndexMapFileOutShortSwitch = "-u";

        const string s_ReferenceVoxelIndexMapFileOutLongSwitch = "--refVoxelIndexMapOut";

        //*************************************** comparison voxel binary map output file

        const string s_ComparisonVoxelBinaryMapFileOutShortSwitch = "-v";

        const string s_ComparisonVoxelBinaryMapFileOutLongSwitch = "--compVoxelBinaryMapOut";

        //*************************************** comparison voxel index map output file

        const string s_ComparisonVoxelIndexMapFileOutShortSwitch = "-w";

        const string s_ComparisonVoxelIndexMapFileOutLongSwitch = "--compVoxelIndexMapOut";

        //*************************************** Exclude removed voxels

        const string s_ExcludeRemovedVoxelsShortSwitch = "-x";

        /// <summary>
        /// Unlike the other switches this one takes no value; only its presence is tested.
        /// </summary>
        const string s_ExcludeRemovedVoxelsLongSwitch = "--excludeRemovedVoxels";

        //**************************************
        //******************************************************* Definitions of program options command line parameters
        private readonly CommandOption m_RefPointCloudFileOption;

        /// <summary>
        /// Each option handle is kept so ParseOtherProperties can read its parsed value once the
        /// command line has been processed.
        /// </summary>
        private readonly CommandOption m_CompPointCloudFileOption;

        private readonly CommandOption m_RefVoxelIndexMapFileInOption;

        private readonly CommandOption m_CompVoxelIndexMapFileInOption;

        private readonly CommandOption m_RefVoxelMapBinaryFileOutOption;

        private readonly CommandOption m_RefVoxelMapIndexFileOutOption;

        private readonly CommandOption m_CompVoxelBinaryMapFileOutOption;

        private readonly CommandOption m_CompVoxelIndexMapFileOutOption;

        private readonly CommandOption m_ExcludeRemovedVoxelsOption;
        //*******************************************************
        
        //*******************************************************
        private string ReferencePointCloudFile { get; set; }
        //*******************************************************

        //*******************************************************
        private string ComparisonPointCloudFile { get; set; }
        //*******************************************************

        //*******************************************************
        private string ReferenceVoxelIndexMapFileIn { get; set; }
        //*******************************************************

        //*******************************************************
        private string ComparisonVoxelIndexMapFileIn { get; set; }
        //*******************************************************

        //*******************************************************
        private string ReferenceVoxelBinaryMapFileOut { get; set; }
        //*******************************************************

        //*******************************************************
        private string ComparisonVoxelBinaryMapFileOut { get; set; }
        //*******************************************************

        //*******************************************************
        private string ReferenceVoxelIndexMapFileOut { get; set; }
        //*******************************************************

        //*******************************************************
        private string ComparisonVoxelIndexMapFileOut { get; set; }
        //*******************************************************

        //******************************** Definition of main entry point ********************************
        static void Main(string[] args)
        {
            // Construction registers every option before RunCommandLine, which is inherited from
            // VoxelMapToolBase, receives the arguments.
            new Scan2ScanVoxelChangeMapTool().RunCommandLine(args);
        }
        //***************************************************************************************

        //***************************************************************************************
        public Scan2ScanVoxelChangeMapTool() : base(new VoxelChangeMapToolInfo())
        {
            // Input clouds pass two checks. The path must end in .las or .laz written entirely in
            // lower case or entirely in upper case, so "scan.laz" passes but "scan.Laz" fails. The
            // file must also already exist.
            m_RefPointCloudFileOption = m_CommandLineParser.Option(
                $"{s_ReferencePointCloudFileShortSwitch}|{s_ReferencePointCloudFileLongSwitch} <RefPointCloudFileIn>",
                    "The reference scan point cloud file to process.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$"))
                                .Accepts(x => x.ExistingFile());

            // The comparison cloud has exactly the same extension and existence checks as the
            // reference cloud.
            m_CompPointCloudFileOption = m_CommandLineParser.Option(
                $"{s_ComparisonPointCloudFileShortSwitch}|{s_ComparisonPointCloudFileLongSwitch} <CompPointCloudFileIn>",
                    "The comparison scan point cloud file to process.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(las|LAS|laz|LAZ)$"))
                                .Accepts(x => x.ExistingFile());

            // Index map inputs follow the same pattern but need a .ply or .PLY extension.
            m_RefVoxelIndexMapFileInOption = m_CommandLineParser.Option(
                $"{s_ReferenceVoxelIndexMapFileInShortSwitch}|{s_ReferenceVoxelIndexMapFileInLongSwitch} <RefVoxelIndexMapFileIn>",
                    "The reference scan voxel index map file to process.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.ExistingFile());

            m_CompVoxelIndexMapFileInOption = m_CommandLineParser.Option(
                $"{s_ComparisonVoxelIndexMapFileInShortSwitch}|{s_ComparisonVoxelIndexMapFileInLongSwitch} <CompVoxelIndexMapFileIn>",
                    "The comparison scan voxel index map file to process.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.ExistingFile());

            // Output paths need only the .ply extension and a legal path; unlike the inputs they
            // need not exist yet.
            m_RefVoxelMapBinaryFileOutOption = m_CommandLineParser.Option(
                $"{s_ReferenceVoxelBinaryMapFileOutShortSwitch}|{s_ReferenceVoxelBinaryMapFileOutLongSwitch} <RefVoxelBinaryMapFileOut>",
                    "The path of the reference voxel binary map output file.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.LegalFilePath());

            m_RefVoxelMapIndexFileOutOption = m_CommandLineParser.Option(
                $"{s_ReferenceVoxelIndexMapFileOutShortSwitch}|{s_ReferenceVoxelIndexMapFileOutLongSwitch} <RefVoxelIndexMapFileOut>",
                    "The path of the reference voxel index map output file.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.LegalFilePath());

            m_CompVoxelBinaryMapFileOutOption = m_CommandLineParser.Option(
                $"{s_ComparisonVoxelBinaryMapFileOutShortSwitch}|{s_ComparisonVoxelBinaryMapFileOutLongSwitch} <CompVoxelBinaryMapFileOut>",
                    "The path of the comparison voxel binary map output file.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.LegalFilePath());

            m_CompVoxelIndexMapFileOutOption = m_CommandLineParser.Option(
                $"{s_ComparisonVoxelIndexMapFileOutShortSwitch}|{s_ComparisonVoxelIndexMapFileOutLongSwitch} <CompVoxelIndexMapFileOut>",
                    "The path of the comparison voxel index map output file.",
                        CommandOptionType.SingleValue)
                            .Accepts(x => x.RegularExpression(".*\\.(ply|PLY)$"))
                                .Accepts(x => x.LegalFilePath());

            // NoValue makes this a bare flag; ParseOtherProperties turns its presence into the
            // calculator's exclude setting.
            m_ExcludeRemovedVoxelsOption = m_CommandLineParser.Option(
                $"{s_ExcludeRemovedVoxelsShortSwitch}|{s_ExcludeRemovedVoxelsLongSwitch} <ExcludeRemovedVoxels>",
                    "Option to exclude removed voxels from classified point cloud.",
                        CommandOptionType.NoValue);

            // Runs only after all nine options above have been added to m_CommandLineParser.
            base.ConfigureCommandLineParser();
        }
        //*********************************************************************

        //***************************************************************************************
        protected override void ParseOtherProperties()
        {
            // Value() gives null for an option that was not given, so every unset property stays
            // null; the mode guards use string.IsNullOrEmpty and treat null and empty alike.
            ReferencePointCloudFile = m_RefPointCloudFileOption.Value();
            ComparisonPointCloudFile = m_CompPointCloudFileOption.Value();
            ReferenceVoxelIndexMapFileIn = m_RefVoxelIndexMapFileInOption.Value();
            ComparisonVoxelIndexMapFileIn = m_CompVoxelIndexMapFileInOption.Value();
            ReferenceVoxelBinaryMapFileOut = m_RefVoxelMapBinaryFileOutOption.Value();
            ReferenceVoxelIndexMapFileOut = m_RefVoxelMapIndexFileOutOption.Value();
            ComparisonVoxelBinaryMapFileOut = m_CompVoxelBinaryMapFileOutOption.Value();
            ComparisonVoxelIndexMapFileOut = m_CompVoxelIndexMapFileOutOption.Value();

            // The calculator is built here rather than in the constructor because the exclude flag
            // is known only once the arguments have been parsed.
            m_ChangeMapCalculator = new VoxelScan2ScanChangeMapCalcs(ProgressUpdater, m_ExcludeRemovedVoxelsOption.HasValue());
        }
        //*********************************************************************

        //***************************************************************************************
        protected override bool ProcessData(out string errorMessage)
        {
            // The four guards are mutually exclusive. Reference-only mode needs no comparison
            // cloud, and the other three split on the two index map inputs: reference set and
            // comparison empty, both set, or both empty. At most one can match, so the order only
            // decides which checks run.
            if (DoIfRefOnlyProcessing(out var processingSuccess, out errorMessage))
            {
                return processingSuccess;
            }
                        
            else if (DoIfRefMapCompCloudProcessing(out processingSuccess, out errorMessage))
            {
                return processingSuccess;
            }
                        
            else if (DoIfBothMapsProcessing(out processingSuccess, out errorMessage))
            {
                return processingSuccess;
            }
                        
            else if (DoIfBothCloudsProcessing(out processingSuccess, out errorMessage))
            {
                return processingSuccess;
            }
            else
            {
                // Reached when no guard matched. One case is a comparison index map given without
                // a reference index map. Another is reference-only mode missing one of its two
                // outputs.
                errorMessage = "Invalid combination of command line arguments.";
                return false;
            }
        }
        //*********************************************************************

        //***************************************************************************************
        protected bool DoIfRefOnlyProcessing(out bool processingSuccess, out string errorMessage)
        {
            // The out values are set first so they are defined even when the guard does not match.
            // The return value means only that this mode was selected, not that it succeeded.
            processingSuccess = false;
            errorMessage = "";
            // Reference-only mode needs the reference cloud and both reference outputs. It rejects
            // any comparison cloud or output, any index map input, and the inherited classified
            // cloud file.
            if (!string.IsNullOrEmpty(ReferencePointCloudFile) && !string.IsNullOrEmpty(ReferenceVoxelBinaryMapFileOut) && 
                !string.IsNullOrEmpty(ReferenceVoxelIndexMapFileOut) &&
                string.IsNullOrEmpty(ComparisonPointCloudFile) && string.IsNullOrEmpty(ReferenceVoxelIndexMapFileIn) &&
                string.IsNullOrEmpty(ComparisonVoxelIndexMapFileIn) && string.IsNullOrEmpty(ClassifiedPointCloudFile) &&
                string.IsNullOrEmpty(ComparisonVoxelBinaryMapFileOut) && string.IsNullOrEmpty(ComparisonVoxelIndexMapFileOut))
            {
                // Passes the cloud, its two output paths and the inherited Extents, CubeSize and
                // PopulatedThreshold settings; any failure text comes back through errorMessage.
                processingSuccess = m_ChangeMapCalculator.ProcessSingleCloud(ReferencePointCloudFile,
                    ReferenceVoxelBinaryMapFileOut, ReferenceVoxelIndexMapFileOut,
                        Extents, CubeSize, PopulatedThreshold, out errorMessage);
                // Returns true even when processing failed, so ProcessData stops trying other
                // modes and returns processingSuccess instead.
                return true;
            }
            else
            {
                return false;
            }
        }
        //*********************************************************************

        //***************************************************************************************
        private bool DoIfRefMapCompCloudProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            // This mode needs both clouds, the reference index map and a classified cloud, and
            // forbids a comparison index map and both reference outputs. The comparison outputs
            // are not checked, so null or empty ones are passed on as they are.
            if (!string.IsNullOrEmpty(ReferencePointCloudFile) && !string.IsNullOrEmpty(ComparisonPointCloudFile) &&
                !string.IsNullOrEmpty(ReferenceVoxelIndexMapFileIn) && !string.IsNullOrEmpty(ClassifiedPointCloudFile) &&
                string.IsNullOrEmpty(ComparisonVoxelIndexMapFileIn) && string.IsNullOrEmpty(ReferenceVoxelBinaryMapFileOut) &&
                string.IsNullOrEmpty(ReferenceVoxelIndexMapFileOut))
            {
                // Unlike the two modes that start only from clouds, no Extents, CubeSize or
                // PopulatedThreshold are passed here.
                processingSuccess = m_ChangeMapCalculator.ProcessRefMapCompCloud(ReferencePointCloudFile, ReferenceVoxelIndexMapFileIn,
                    ComparisonPointCloudFile, ClassifiedPointCloudFile, ComparisonVoxelBinaryMapFileOut,
                        ComparisonVoxelIndexMapFileOut, out errorMessage);
                return true;
            }
            else
            {
                return false;
            }
        }
        //*********************************************************************

        //***************************************************************************************
        private bool DoIfBothMapsProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            // Same requirements as the reference-map mode, except that the comparison index map
            // must also be supplied; the comparison outputs again go unchecked.
            if (!string.IsNullOrEmpty(ReferencePointCloudFile) && !string.IsNullOrEmpty(ComparisonPointCloudFile) &&
                !string.IsNullOrEmpty(ReferenceVoxelIndexMapFileIn) && !string.IsNullOrEmpty(ComparisonVoxelIndexMapFileIn) &&
                !string.IsNullOrEmpty(ClassifiedPointCloudFile) && string.IsNullOrEmpty(ReferenceVoxelBinaryMapFileOut) &&
                string.IsNullOrEmpty(ReferenceVoxelIndexMapFileOut))
            {
                // In each pair the comparison argument comes before the matching reference one, in
                // the same order as the labels "comparison" and "reference".
                processingSuccess = m_ChangeMapCalculator.ProcessBothMaps("comparison", "reference",
                    ComparisonPointCloudFile, ReferencePointCloudFile,
                        ComparisonVoxelIndexMapFileIn, ReferenceVoxelIndexMapFileIn, ClassifiedPointCloudFile,
                            ComparisonVoxelBinaryMapFileOut, ComparisonVoxelIndexMapFileOut, out errorMessage);
                return true;
            }
            else
            {
                return false;
            }
        }
        //*********************************************************************

        //***************************************************************************************
        private bool DoIfBothCloudsProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            // Both-clouds mode needs both clouds and a classified cloud, with no index map inputs.
            // It leaves all four output paths unchecked, so any of them may be null or empty.
            if (!string.IsNullOrEmpty(ReferencePointCloudFile) && !string.IsNullOrEmpty(ComparisonPointCloudFile) &&      
                !string.IsNullOrEmpty(ClassifiedPointCloudFile) && string.IsNullOrEmpty(ReferenceVoxelIndexMapFileIn) &&    
                string.IsNullOrEmpty(ComparisonVoxelIndexMapFileIn))
            {
                // All four output paths go through together with the grid settings, and the empty
                // string fills the fifth parameter.
                processingSuccess = m_ChangeMapCalculator.ProcessBothClouds("comparison", "reference",
                    ComparisonPointCloudFile, ReferencePointCloudFile, "", ClassifiedPointCloudFile, ComparisonVoxelBinaryMapFileOut,
                        ComparisonVoxelIndexMapFileOut, ReferenceVoxelBinaryMapFileOut, ReferenceVoxelIndexMapFileOut, Extents, 
                            CubeSize, PopulatedThreshold, out errorMessage);
                // As in the other guards, true reports only that this mode was chosen; the
                // calculator's outcome is in processingSuccess.
                return true;
            }
            else
            {
                return false;
            }
        }
        //*********************************************************************
    }
    //**************************** End of Scan2ScanVoxelChangeMapTool ********************************
}
