/*
 * Runs the external ralnebex_export program to unpack a .garvitor file's sensor data into a
 * folder, then reports the paths of the files it produces. The public ExtractSensorFiles overloads
 * fill in a default output folder (the input's directory) and a default filename prefix (a new
 * GUID). They then create a caller through CreateCaller, which returns null when the program
 * cannot be found. ExtractAllSensorFiles runs the program once, and CreateOutputFilePaths builds
 * the seven expected paths from the folder and prefix without checking that any file exists.
 * ExtractIMUData and ExtractIMUAndDiagnosticsTxtData run the full export and then delete the
 * outputs the caller did not ask for.
 */
using System.IO;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.General.Extensions;
using GarviTor.General.CrossPlatform;
using GarviTor.General.ProcessHandling;

namespace GarviTor.DotGarviTorUtilities
{
    public class RalnebexExporter
    {
        private static readonly string      s_ExporterBinaryName = @"ralnebex_export";
        /// <summary>
        /// The Windows file name, used only when not running on Unix.
        /// </summary>
        private static readonly string      s_ExporterExe =        $"{s_ExporterBinaryName}.exe";

        private static string               s_ResourcesNotFoundMessage = "Cannot locate required ralnebex_export binary to process.";
        /// <summary>
        /// Command-line switches for the input file (-g), output folder (-o) and filename prefix
        /// (-d).
        /// </summary>
        private static readonly string      s_FilePathArgument =        @"-g";
        private static readonly string      s_OutputFolderArgument =    @"-o";
        private static readonly string      s_PrefixArgument =          @"-d";


        /// <summary>
        /// The prefixed outputs are named prefix + suffix + ".csv", with no separator between the
        /// prefix and the suffix.
        /// </summary>
        private static readonly string      s_DotExtension =            @".csv";
        private static readonly string      s_DiagnosticFileSuffix =    @"diagnostics";
        private static readonly string      s_EncoderFileSuffix =       @"encoder";
        private static readonly string      s_EncoderPPSFileSuffix =    @"encoder_pps";
        private static readonly string      s_IMUFileSuffix =           @"imu";
        private static readonly string      s_MasterPPSFileSuffix =     @"master_pps";

        /// <summary>
        /// These two outputs take fixed names with no prefix, so repeated exports into one folder
        /// target the same two paths.
        /// </summary>
        private static readonly string      s_DiagnosticsTxtFileName =  @"diagnostics.txt";
        private static readonly string      s_VideoFileName =           @"horizon_video.yaml";



        /// <summary>
        /// Set by CheckForResources. On Unix it holds only the bare binary name, not a full path.
        /// </summary>
        private string                      m_FullExecutablePath;


        //
        //  constructors
        //
        // ReSharper disable once UnusedParameter.Local
        private RalnebexExporter( out bool archiverFound, out string errorMessage )
        {
            // A false result makes CreateCaller return null, so instance methods only run once the
            // program has been found.
            archiverFound = CheckForResources(out m_FullExecutablePath, out errorMessage);
        }



        //
        //  methods
        //
        /// <summary>
        /// Creates an object that can be used to call the ralnebex_export exe.
        /// </summary>
        public static RalnebexExporter CreateCaller( out string errorMessage )
        {
            RalnebexExporter caller = new RalnebexExporter( out bool exporterFound, out errorMessage );

            if (!exporterFound)
            {
                return null;
            }

            return caller;
        }

        private static bool CheckForResources( out string executablePath, out string errorMessage )
        {
            errorMessage = "";

            // On Unix, the existence check looks in the default package folder, but the stored
            // path is the bare name, so the launch has to resolve it by name.
            if( UnixUtilities.AreOnUnix() )
            {
                executablePath = s_ExporterBinaryName;
                if( !File.Exists( System.IO.Path.Combine( UnixUtilities.DefaultPathOfInstalledPackages, s_ExporterBinaryName ) ) )
                {
                    errorMessage = s_ResourcesNotFoundMessage;
                    return false;
                }
                return true;
            }
            executablePath = "";

            // On Windows, the located full path comes back through the ref argument.
            if( !ExternalFilesAndFolders.CheckForResourceInExecutablesFolder( "", s_ExporterExe, ref executablePath ) )
            {
                errorMessage = "Cannot locate .garvitor file sensor data extractor (ralnebex_export).";
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Runs the full export, then deletes every output except the IMU CSV. File.Delete does not
        /// throw for a missing file, so outputs the program did not write cause no error.
        /// </summary>
        public static bool ExtractIMUData( string dotGarvitorFileIn, string outputFolder, out string imuFilePath, out string errorMessage )
        {
            if( !ExtractSensorFiles( dotGarvitorFileIn,
                                     outputFolder,
                                     out string diagnosticsTxtFilePath,
                                     out string videoFilePath,
                                     out string diagnosticsFilePath,
                                     out string encoderFilePath,
                                     out string encoderPPSFilePath,
                                     out imuFilePath,
                                     out string masterPPSFilePath,
                                     out errorMessage ) )
            {
                return false;
            }

            try
            {
                File.Delete( diagnosticsTxtFilePath );
                File.Delete( videoFilePath );
                File.Delete( diagnosticsFilePath );
                File.Delete( encoderFilePath );
                File.Delete( encoderPPSFilePath );
                File.Delete( masterPPSFilePath );
            }
            catch
            {
                // A delete failure returns false with an empty message, even though imuFilePath
                // has already been set and that file was left in place.
                errorMessage = "";
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same as ExtractIMUData, except that diagnostics.txt is kept alongside the IMU CSV and
        /// its path is returned.
        /// </summary>
        public static bool ExtractIMUAndDiagnosticsTxtData( string dotGarvitorFileIn, string outputFolder, out string imuFilePath, out string diagnosticsTxtFilePath, out string errorMessage )
        {
            if( !ExtractSensorFiles( dotGarvitorFileIn,
                                     outputFolder,
                                     out diagnosticsTxtFilePath,
                                     out string videoFilePath,
                                     out string diagnosticsFilePath,
                                     out string encoderFilePath,
                                     out string encoderPPSFilePath,
                                     out imuFilePath,
                                     out string masterPPSFilePath,
                                     out errorMessage ) )
            {
                return false;
            }

            try
            {
                File.Delete( videoFilePath );
                File.Delete( diagnosticsFilePath );
                File.Delete( encoderFilePath );
                File.Delete( encoderPPSFilePath );
                File.Delete( masterPPSFilePath );
            }
            catch
            {
                // As in ExtractIMUData, a delete failure gives false with an empty message while
                // both kept paths are already set.
                errorMessage = "";
                return false;
            }

            return true;
        }

        public static bool ExtractSensorFiles(   string dotGarvitorFileIn,
                                                 out string diagnosticsTxtFilePath, out string videoFilePath, out string diagnosticsFilePath, out string encoderFilePath, out string encoderPPSFilePath, out string imuFilePath, out string masterPPSFilePath,
                                                 out string errorMessage )
        {
            // Writes outputs into the directory that contains the input file.
            return ExtractSensorFiles(   dotGarvitorFileIn,
                                         Path.GetDirectoryName( dotGarvitorFileIn ),
                                         out diagnosticsTxtFilePath, out videoFilePath, out diagnosticsFilePath, out encoderFilePath, out encoderPPSFilePath, out imuFilePath, out masterPPSFilePath,
                                         out errorMessage );
        }
        public static bool ExtractSensorFiles(   string dotGarvitorFileIn, string outputFolderPath,
                                                 out string diagnosticsTxtFilePath, out string videoFilePath, out string diagnosticsFilePath, out string encoderFilePath, out string encoderPPSFilePath, out string imuFilePath, out string masterPPSFilePath,
                                                 out string errorMessage )
        {
            // A new GUID per call keeps the prefixed CSV names from colliding with earlier exports
            // in the same folder; the two unprefixed files are not protected this way.
            return ExtractSensorFiles( dotGarvitorFileIn,
                                       outputFolderPath,
                                       System.Guid.NewGuid().ToString(),
                                       out diagnosticsTxtFilePath, out videoFilePath, out diagnosticsFilePath, out encoderFilePath, out encoderPPSFilePath, out imuFilePath, out masterPPSFilePath,
                                       out errorMessage );
        }
        public static bool ExtractSensorFiles( string dotGarvitorFileIn, string outputFolderPath, string filenamePrefix, 
                                               out string diagnosticsTxtFilePath, out string videoFilePath, out string diagnosticsFilePath, out string encoderFilePath, out string encoderPPSFilePath, out string imuFilePath, out string masterPPSFilePath,
                                               out string errorMessage )
        {
            RalnebexExporter exporter = CreateCaller( out errorMessage );

            if( exporter == null )
            {
                // All output paths are set to null so the caller never receives partial paths when
                // the program is missing.
                diagnosticsTxtFilePath =
                videoFilePath =
                diagnosticsFilePath =
                encoderFilePath =
                encoderPPSFilePath =
                imuFilePath =
                masterPPSFilePath = null;

                // This replaces the locator's message with a fixed one.
                errorMessage = "Cannot extract sensor files from .garvitor file.";
                return false;
            }

            return exporter.ExtractAllSensorFiles( dotGarvitorFileIn,
                                                   outputFolderPath,
                                                   filenamePrefix,
                                                   out diagnosticsTxtFilePath, out videoFilePath, out diagnosticsFilePath, out encoderFilePath, 
                                                   out encoderPPSFilePath, out imuFilePath, out masterPPSFilePath,
                                                   out errorMessage );
        }
        private bool ExtractAllSensorFiles(   string dgsFilePath, string outputFolderPath, string filenamePrefix,
                                              out string diagnosticsTxtFilePath, out string videoFilePath, out string diagnosticsFilePath, out string encoderFilePath, out string encoderPPSFilePath, out string imuFilePath, out string masterPPSFilePath,
                                              out string errorMessage )
        {
            diagnosticsTxtFilePath =
            videoFilePath =
            diagnosticsFilePath =
            encoderFilePath =
            encoderPPSFilePath =
            imuFilePath =
            masterPPSFilePath = null;

            // Builds the argument string -g <input> -o <folder> -d <prefix>, with each value
            // passed through SurroundWithQuotes so that paths with spaces stay single arguments.
            if( !RunProcess.CreateAndRunProcess( m_FullExecutablePath,
                                                 s_FilePathArgument + " " + dgsFilePath.SurroundWithQuotes() + " " +
                                                 s_OutputFolderArgument + " " + outputFolderPath.SurroundWithQuotes() + " " +
                                                 s_PrefixArgument + " " + filenamePrefix.SurroundWithQuotes(),
                                                 null, null,
                                                 out int exitCode))
            {
                // The exit code is appended only when it is non-zero.
                errorMessage = "Error trying to run " + s_ExporterBinaryName + " to extract sensor files" + ( exitCode == 0 ? "." : $" (exit code = {exitCode})." );
                return false;
            }


            // The paths are derived purely from the folder and prefix after a successful run; they
            // are not checked against what the program actually wrote.
            CreateOutputFilePaths( outputFolderPath, filenamePrefix,
                                   out diagnosticsTxtFilePath, out videoFilePath, out diagnosticsFilePath, out encoderFilePath, out encoderPPSFilePath, out imuFilePath, out masterPPSFilePath );

            errorMessage = string.Empty;
            return true;
        }
        /// <summary>
        /// Example: with folder C:\out and prefix run1, the IMU path is C:\out\run1imu.csv and the
        /// encoder PPS path is C:\out\run1encoder_pps.csv. The diagnostics text and video paths
        /// stay C:\out\diagnostics.txt and C:\out\horizon_video.yaml.
        /// </summary>
        private void CreateOutputFilePaths(    string outputFolder, string filenamePrefix,
                                               out string diagnosticsTxtFilePath, out string videoFilePath, out string diagnosticsFilePath, out string encoderFilePath, out string encoderPPSFilePath, out string imuFilePath, out string masterPPSFilePath )
        {
            diagnosticsTxtFilePath = Path.Combine( outputFolder, s_DiagnosticsTxtFileName );
            videoFilePath = Path.Combine( outputFolder, s_VideoFileName );
            diagnosticsFilePath = Path.Combine( outputFolder, filenamePrefix + s_DiagnosticFileSuffix + s_DotExtension );
            encoderFilePath = Path.Combine( outputFolder, filenamePrefix + s_EncoderFileSuffix + s_DotExtension );
            encoderPPSFilePath = Path.Combine( outputFolder, filenamePrefix + s_EncoderPPSFileSuffix + s_DotExtension );
            imuFilePath = Path.Combine( outputFolder, filenamePrefix + s_IMUFileSuffix + s_DotExtension );
            masterPPSFilePath = Path.Combine( outputFolder, filenamePrefix + s_MasterPPSFileSuffix + s_DotExtension );
        }
    }
}
