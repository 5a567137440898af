using System;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.General.ConsoleApplications;
using GarviTor.Tools.PLYFileCreator.Common;

/// <summary>
/// Top-level namespace for all PLY File Creator functionality.
/// </summary>
namespace GarviTor.Tools.PLYFileCreator.Tool
{
    /// <summary>
    /// A simple tool that reads a .laz file and outputs an uncompressed .ply file. If desired, the tool will also compte point normals.
    /// </summary>
    public class PLYFileCreatorTool
    {
        /// <summary>
        /// The title for the application.
        /// </summary>
        private const string s_ApplicationTitle = "GarviTor PLY File Creator Tool";

        /// <summary>
        /// The command line switch to use for the .laz file path.
        /// </summary>
        private const string s_LAZFileShortSwitch = "-l";

        /// <summary>
        /// The command line switch to use for the .laz file path.
        /// </summary>
        private const string s_LAZFileLongSwitch = "--lazFile";

        /// <summary>
        /// The command line switch to use for the .ply file path.
        /// </summary>
        private const string s_PLYFileShortSwitch = "-p";

        /// <summary>
        /// The command line switch to use for the .ply file path.
        /// </summary>
        private const string s_PLYFileLongSwitch = "--plyFile";

        /// <summary>
        /// An optional command line switch to use for enabling the computation of point normals.
        /// </summary>
        private const string s_ComputePointNormalsShortSwitch = "-c";

        /// <summary>
        /// An optional command line switch to use for enabling the computation of point normals.
        /// </summary>
        private const string s_ComputePointNormalsLongSwitch = "--computePointNormals";

        /// <summary>
        /// The command line switch to use for the .txt/.gs-traj file from the scan which produced the .laz file (required if computing point normals).
        /// </summary>
        private const string s_TrajectoryFileShortSwitch = "-j";

        /// <summary>
        /// The command line switch to use for the .txt/.gs-traj file from the scan which produced the .laz file (required if computing point normals).
        /// </summary>
        private const string s_TrajectoryFileLongSwitch = "--trajectoryFile";

        /// <summary>
        /// The command line switch to use for the size of the buffer around a given point when computing its surface normal.
        /// </summary>
        private const string s_BlockBufferExtentShortSwitch = "-r";

        /// <summary>
        /// The command line switch to use for the size of the buffer around a given point when computing its surface normal.
        /// </summary>
        private const string s_BlockBufferExtentLongSwitch = "--blockBufferExtent";

        /// <summary>
        /// The default size of the buffer around a given point when computing its surface normal.
        /// </summary>
        private const double s_BlockBufferExtentDefault = 0.05;

        /// <summary>
        /// The command line switch to use for the number of nearest neighbours to use in the computation of a given point's surface normal.
        /// </summary>
        private const string s_NearestNeighbourCountShortSwitch = "-k";

        /// <summary>
        /// The command line switch to use for the number of nearest neighbours to use in the computation of a given point's surface normal.
        /// </summary>
        private const string s_NearestNeighbourCountLongSwitch = "--nearestNeighbourCount";

        /// <summary>
        /// The default number of nearest neighbours to use in the computation of a given point's surface normal.
        /// </summary>
        private const uint s_NearestNeighbourCountDefault = 150;

        /// <summary>
        /// The command line switch to use for the maximum number of points allowed in an octree leaf node before it will be partitioned further.
        /// </summary>
        private const string s_OctreeBucketSizeShortSwitch = "-b";

        /// <summary>
        /// The command line switch to use for the maximum number of points allowed in an octree leaf node before it will be partitioned further.
        /// </summary>
        private const string s_OctreeBucketSizeLongSwitch = "--octreeBucketSize";

        /// <summary>
        /// The default maximum number of points allowed in an octree leaf node before it will be partitioned further.
        /// </summary>
        private const uint s_OctreeBucketSizeDefault = 1000000;

        /// <summary>
        /// The command line switch to use for the number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.
        /// </summary>
        private const string s_SubsampleShortSwitch = "-s";

        /// <summary>
        /// The command line switch to use for the number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.
        /// </summary>
        private const string s_SubsampleLongSwitch = "--subsample";

        /// <summary>
        /// The default number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.
        /// </summary>
        private const uint s_SubsampleDefault = 1;

        /// <summary>
        /// The path to the .laz file.
        /// </summary>
        private string m_LAZFile;

        /// <summary>
        /// The path to the desired output .ply file.
        /// </summary>
        private string m_PLYFile;

        /// <summary>
        /// Should the surface normal at each point be calculated during .ply generation?
        /// </summary>
        private bool m_ComputePointNormals;

        /// <summary>
        /// The .txt/.gs-traj file from the scan which produced the .laz file (required if computing point normals).
        /// </summary>
        private string m_TrajFile;

        /// <summary>
        /// The size of the buffer around of a block of points to include when computing point normals.
        /// </summary>
        private double m_BlockBufferExtent;

        /// <summary>
        /// The number of nearest neighbours to use when calculating point normals.
        /// </summary>
        private uint m_NearestNeighbourCount;

        /// <summary>
        /// The maximum number of points allowed in an octree leaf node before it will be partitioned further.
        /// </summary>
        private uint m_OctreeBucketSize;

        /// <summary>
        /// The number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.
        /// </summary>
        private uint m_Subsample;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PLYFileCreatorTool()
        {
        }

        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        /// <param name="args">Command line arguments provided to the application.</param>
        private static void Main(string[] args)
        {
            // Parsing must succeed before processing, because ProcessData reads the fields that
            // ParseCommandLine fills and they stay at their defaults (null paths, zero counts) if
            // parsing fails.
            PLYFileCreatorTool plyFileCreatorAndSurfaceNormalComputerTool = new PLYFileCreatorTool();
            if (!plyFileCreatorAndSurfaceNormalComputerTool.ParseCommandLine(args))
            {
                // The parser or ParseCommandLine has already reported the problem, so only a
                // separating blank line is written here.
                Console.Error.WriteLine();
                Environment.ExitCode = 1;
                // Returning without processing leaves the output .ply file untouched.
                return;
            }

            if (!plyFileCreatorAndSurfaceNormalComputerTool.ProcessData(out string errorMessage))
            {
                // Failures are reported on standard error, and a non-zero process exit code is
                // set so that callers can detect the failure.
                Console.Error.WriteLine($"{s_ApplicationTitle}: Error: {errorMessage}");
                Environment.ExitCode = 1;
                // Nothing follows processing, so this return and falling off the end behave
                // identically; both end the tool.
                return;
            }
        }

        /// <summary>
        /// Parse the provided command line.
        /// </summary>
        /// <param name="args">The arguments from the command line.</param>
        /// <returns>True if command line arguments successfully parsed, false otherwise.</returns>
        private bool ParseCommandLine(string[] args)
        {
            // The command line parser.
            CommandLineApplication app = new CommandLineApplication();
            // Registers -h/-?/--help; when one of these is passed the parser prints usage and
            // skips the OnExecute callback.
            app.HelpOption();

            // The required input .laz file.
            CommandOption<string> laz = app.Option<string>($"{s_LAZFileShortSwitch}|{s_LAZFileLongSwitch} <LAZFile>", "The path to the input .laz file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a .laz input file.")
                .Accepts(x => x.LegalFilePath())
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex));

            // The required output .ply file.
            CommandOption<string> ply = app.Option<string>($"{s_PLYFileShortSwitch}|{s_PLYFileLongSwitch} <PLYFile>", "The desired path to the output .ply file.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide a .ply output file path.")
                .Accepts(x => x.LegalFilePath())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.PlyFileExtensionRegex));

            // The optional flag indicating if point normals should be computed.
            CommandOption<bool> computePointNormals = app.Option<bool>($"{s_ComputePointNormalsShortSwitch}|{s_ComputePointNormalsLongSwitch}", "[OPTIONAL] Should the surface normal at each point be calculated during .ply generation?", CommandOptionType.NoValue);

            // The path to provide in the optional .txt/.gs-traj flag (required if point normal computation is enabled).
            CommandOption<string> trajFile = app.Option<string>($"{s_TrajectoryFileShortSwitch}|{s_TrajectoryFileLongSwitch} <TrajFile>", "[OPTIONAL] The .txt/.gs-traj file from the scan which produced the .laz file (required if computing point normals).", CommandOptionType.SingleValue)
                .Accepts(x => x.LegalFilePath())
                .Accepts(x => x.ExistingFile())
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex));

            // The optional size of the buffer around of a block of points to include when computing point normals.
            CommandOption<double> blockBufferExtent = app.Option<double>($"{s_BlockBufferExtentShortSwitch}|{s_BlockBufferExtentLongSwitch} <BlockBufferExtent>", $"[OPTIONAL, DEFAULT: {s_BlockBufferExtentDefault}] The size of the buffer around of a block of points to include when computing point normals.", CommandOptionType.SingleValue);
            
            // The optional number of nearest neighbours to use when calculating point normals.
            CommandOption<uint> nearestNeighbourCount = app.Option<uint>($"{s_NearestNeighbourCountShortSwitch}|{s_NearestNeighbourCountLongSwitch} <NearestNeighbourCount>", $"[OPTIONAL, DEFAULT: {s_NearestNeighbourCountDefault}] The number of nearest neighbours to use when calculating point normals.", CommandOptionType.SingleValue);
            
            // The optional maximum number of points allowed in an octree leaf node before it will be partitioned further.
            CommandOption<uint> octreeBucketSize = app.Option<uint>($"{s_OctreeBucketSizeShortSwitch}|{s_OctreeBucketSizeLongSwitch} <OctreeBucketSize>", $"[OPTIONAL, DEFAULT: {s_OctreeBucketSizeDefault}] The maximum number of points allowed in an octree leaf node before it will be partitioned further.", CommandOptionType.SingleValue);

            // The optional number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.
            CommandOption<uint> subsample = app.Option<uint>($"{s_SubsampleShortSwitch}|{s_SubsampleLongSwitch} <Subsample>", $"[OPTIONAL, DEFAULT: {s_SubsampleDefault}] The number of points 'n' such that the cloud in the output .ply file contains 1 in every n points from the original cloud.", CommandOptionType.SingleValue);

            // Did we get the values?
            bool gotValues = false;
            
            // Execute the command line parser.
            app.OnExecute(() =>
            {
                // We have parsed the values and are ready to aplø them to the app.
                gotValues = true;
                // Returning 0 is what makes app.Execute report success; a non-zero value here
                // would be treated as a parse failure by the check below.
                return 0;
            });

            // Validation failures raised by the parser, and parse errors for the typed options
            // such as a non-numeric --blockBufferExtent or a negative --subsample, can surface as
            // exceptions from Execute; they are caught below and turned into a false return rather
            // than ending the process.
            try
            {
                // Run the command line parser.
                if (app.Execute(args) != 0 || !gotValues)
                {
                    // The parser has already written its own validation or help output at this
                    // point, so nothing more is printed here; Main only adds a blank line.
                    return false;
                }

                // Save the .laz file path.
                m_LAZFile = laz.Value();

                // Save the output .ply file path.
                m_PLYFile = ply.Value();

                // Save the ComputePointNormals flag value.
                m_ComputePointNormals = computePointNormals.HasValue();

                // Save the .gs-traj file path.
                m_TrajFile = trajFile.Value();

                // Did we say we wanted to compute the point normals without saying where the .gs-traj file was?
                if (m_ComputePointNormals && string.IsNullOrEmpty(m_TrajFile))
                {
                    // The trajectory option is declared optional so the tool can run without it,
                    // which means this cross-option rule cannot be expressed through IsRequired
                    // and has to be checked by hand after parsing.
                    Console.Error.WriteLine($"{s_ApplicationTitle}: Error: cannot compute point normals without a trajectory file");
                    // The message repeats the application title so it reads the same as the
                    // processing errors printed by Main.
                    return false;
                }

                // Save the block buffer extent optional parameter.
                m_BlockBufferExtent = blockBufferExtent.HasValue() ? blockBufferExtent.ParsedValue : s_BlockBufferExtentDefault;

                // Save the nearest neighbour count optional parameter.
                m_NearestNeighbourCount = nearestNeighbourCount.HasValue() ? nearestNeighbourCount.ParsedValue : s_NearestNeighbourCountDefault;

                // Save the octree bucket size optional parameter.
                m_OctreeBucketSize = octreeBucketSize.HasValue() ? octreeBucketSize.ParsedValue : s_OctreeBucketSizeDefault;

                // Save the subsample parameter.
                m_Subsample = subsample.HasValue() ? subsample.ParsedValue : s_SubsampleDefault;

                // All good.
                return true;
            }
            catch(Exception ex)
            {
                // Report the problem and indicate parsing of the command line failed.
                Console.Error.WriteLine($"{s_ApplicationTitle}: Command Line argument error: {ex.Message}");
                // Only the exception message is reported; callers see the same false result as for
                // any other parse failure.
                return false;
            }
        }

        /// <summary>
        /// Processes the .laz file to produce the .ply file.
        /// </summary>
        /// <param name="errorMessage">A human readable error message on failure.</param>
        /// <returns>True on success, false otherwise.</returns>
        private bool ProcessData(out string errorMessage)
        {
            // The processor does the reading, optional normal computation, subsampling and
            // writing; progress messages are sent to standard output with an Info prefix, while
            // errors come back through errorMessage so Main can write them to standard error.
            return (new PLYFileCreatorProcessor(m_LAZFile, m_PLYFile, m_ComputePointNormals, m_TrajFile, m_BlockBufferExtent, m_NearestNeighbourCount, m_OctreeBucketSize, m_Subsample, message => Console.WriteLine($"{s_ApplicationTitle}: Info: {message}"))).Process(out errorMessage);
        }
    }
}
