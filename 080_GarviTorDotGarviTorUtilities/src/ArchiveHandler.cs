/*
 * Finds an external archiver program and uses it to pull the diagnostics entry out of a .garvitor
 * file. The static ExtractDiagnosticsFile overloads build an instance through CreateArchiveCaller,
 * which returns null unless the program is located. They then call the instance method, which
 * works in two process runs. The first run lists entries matching the diagnostics key and collects
 * the output lines into m_ProcessOutput through CaptureProcessOutput. The second run extracts the
 * matched entry by its numeric id. Finding no diagnostics entry counts as success, so callers must
 * check fileExtracted or the returned path.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.General.Extensions;
using GarviTor.General.ProcessHandling;
using GarviTor.Utilities.FileHandling;


namespace GarviTor.DotGarviTorUtilities
{
    /// <summary>
    /// Encapsulates the functionality to make calls to a utility that
    /// handles the extraction of archived entries from .garvitor files (SQLite databases). 
    /// </summary>
    public class ArchiveHandler
    {
        private static readonly string  s_ArchiverExe =         @"sqlite-archiver.exe";
        private static readonly string  s_ListCommand =         @"list";
        private static readonly string  s_ExtractCommand =      @"extract";
        private static readonly string  s_FileId =              @"fileId";
        private static readonly string  s_DiagnosticsFileKey =  @"diagnostics";

        /// <summary>
        /// Filled in by the constructor with the location reported by CheckForArchiverResources,
        /// then used as the program path for every process run.
        /// </summary>
        private string                  m_FullExecutablePath;
        /// <summary>
        /// Lines captured from the list run. Each extraction call replaces this list, and calls on
        /// one instance write into the same list, so they should not overlap.
        /// </summary>
        private List<string>            m_ProcessOutput;



        //
        //  constructors
        //
        // ReSharper disable once UnusedParameter.Local
        private ArchiveHandler( out bool archiverFound, out string errorMessage )
        {
            // A false result here makes CreateArchiveCaller discard the instance, so the public
            // methods never run with a path that was not found.
            archiverFound = CheckForArchiverResources(out m_FullExecutablePath, out errorMessage);
        }



        //
        //  methods
        //
        /// <summary>
        /// Creates an object that can be used to call the archive handler exe.
        /// </summary>
        public static ArchiveHandler CreateArchiveCaller( out string errorMessage )
        {
            ArchiveHandler creator = new ArchiveHandler( out bool archiverFound, out errorMessage );

            if( !archiverFound )
            {
                return null;
            }

            return creator;
        }
        /// <summary>
        /// Extracts the diagnostics from a .garvitor file writing it to the same folder,
        /// overwriting an existing file, and reporting its file path.
        /// </summary>
        public static bool ExtractDiagnosticsFile( string dotGarvitorFileIn, string diagnosticsFileName, out string diagnosticsFilePath, out string errorMessage )
        {
            // Writes the output next to the input by taking the input file's own directory as the
            // output folder.
            return ExtractDiagnosticsFile( dotGarvitorFileIn, Path.GetDirectoryName( dotGarvitorFileIn ), diagnosticsFileName, out diagnosticsFilePath, out errorMessage );
        }
        /// <summary>
        /// Extracts the diagnostics from a .garvitor file writing it to the specified
        /// folder, overwriting an existing file, and reporting its file path.
        /// </summary>
        public static bool ExtractDiagnosticsFile( string dotGarvitorFileIn, string outputFolder, string diagnosticsFileName, out string diagnosticsFilePath, out string errorMessage )
        {
            diagnosticsFilePath = null;

            ArchiveHandler archiveHandler = CreateArchiveCaller(out errorMessage);

            if( archiveHandler == null )
            {
                // This replaces the locator's own message with a fixed one.
                errorMessage = "Cannot extract diagnostics file from .garvitor file.";
                return false;
            }

            string fileOutputPath = Path.Combine( outputFolder, diagnosticsFileName );

            // The instance method's detailed message is overwritten on failure. Three outcomes are
            // possible: a run error gives false, no entry gives false with "No diagnostics file
            // available.", and an extracted file gives true with the path set.
            if( !archiveHandler.ExtractDiagnosticsFile( dotGarvitorFileIn, fileOutputPath, out bool diagnosticsFileExtracted, out errorMessage ) )
            {
                errorMessage = "Cannot extract diagnostics file from .garvitor file.";
                return false;
            }

            if( diagnosticsFileExtracted )
            {
                diagnosticsFilePath = fileOutputPath;
                // errorMessage carries status text on success as well, so callers cannot treat a
                // non-empty message as a failure.
                errorMessage = "Diagnostics file extracted from .garvitor file.";
                return true;
            }

            errorMessage = "No diagnostics file available.";
            return false;
        }

        /// <summary>
        /// Returns true both when the file was written and when the archive holds no diagnostics
        /// entry; only fileExtracted tells these apart. Returns false when the output path fails
        /// validation or when either process run fails.
        /// </summary>
        public bool ExtractDiagnosticsFile( string dgsFilePath, string outputFilePath, out bool fileExtracted, out string errorMessage )
        {
            fileExtracted = false;
            errorMessage = "";

            if( !FileUtilities.ValidateFileForWriting( outputFilePath, "diagnostics file", out errorMessage ) )
            {
                return false;
            }

            // A fresh list per call, so lines from an earlier list run cannot be mistaken for this
            // file's entries.
            m_ProcessOutput = new List<string>();

            if( !RunProcess.CreateAndRunProcess( m_FullExecutablePath, ListCommand( dgsFilePath, s_DiagnosticsFileKey ),
                                                 CaptureProcessOutput, null,
                                                 out int exitCode ) )
            {
                // A non-zero exit code is reported with its value; otherwise the message states
                // only that the run failed.
                errorMessage = exitCode != 0 ? $"Error trying to check for diagnostics file (exit code = {exitCode})."
                                             : $"Error trying to run {s_ArchiverExe} {s_ListCommand}.";

                return false;
            }


            if( m_ProcessOutput.Count < 1 )
            {
                // if no records, then no issue
                return true;
            }

            string diagnosticsLine = m_ProcessOutput.FirstOrDefault( x => x.Contains(s_DiagnosticsFileKey) );

            if( string.IsNullOrEmpty( diagnosticsLine ) )
            {
                // if no records, then no issue
                return true;
            }

            const int   default_file_id = -1;
            int         fileId = default_file_id;
            try
            {
                // Matches text such as "fileId": 7, "filename": "diagnostics" and captures the
                // digits, which gives 7 for that line.
                Regex regex = new Regex("\"" + 
                                        s_FileId + @""": (\d+), ""filename"": """ + 
                                        s_DiagnosticsFileKey + @"""");
                // pull out the 1st for each match
                string idText = regex.Match( diagnosticsLine ).Groups[1].Value;

                // With no match, Groups[1].Value is an empty string, so int.Parse throws and the
                // catch treats the entry as absent.
                fileId = int.Parse(idText);
            }
            catch
            {
                // if we can't figure out the name of the file, then, again, no issue
                return true;
            }

            // No output handler is needed here, because the extract run is judged only by its
            // success and exit code.
            if( !RunProcess.CreateAndRunProcess( m_FullExecutablePath, ExtractCommand(dgsFilePath, fileId, outputFilePath), 
                                                 null, null, out exitCode ) )
            {
                errorMessage = exitCode != 0 ? $"Error trying to extract diagnostics file (exit code = {exitCode})."
                                             : $"Error trying to run {s_ArchiverExe} {s_ExtractCommand}.";

                return false;
            }

            fileExtracted = true;
            return true;
        }

        private void CaptureProcessOutput( object sender, DataReceivedEventArgs e )
        {
            // Events with null data are skipped, so the list holds only real output lines.
            if( ( e != null ) && ( e.Data != null ) )
            {
                m_ProcessOutput.Add( e.Data );
            }
        }
        private static string ExtractCommand( string dgsFilePath, int fileId, string outputFilePath )
        {
            // The quoted input path, the numeric id and the quoted output path are separated by
            // spaces.
            return $"{s_ExtractCommand} {dgsFilePath.SurroundWithQuotes()} {fileId} {outputFilePath.SurroundWithQuotes()}";
        }
        private static string ListCommand( string dgsFilePath, string name = "" )
        {
            // With the default empty name, the command would end in a space; TrimEnd removes it.
            return $"{s_ListCommand} {dgsFilePath.SurroundWithQuotes()} {name}".TrimEnd();
        }
        private static bool CheckForArchiverResources( out string executablePath, out string errorMessage )
        {
            executablePath = "";

            // The located path comes back through the ref argument and is only valid when this
            // returns true.
            if( !ExternalFilesAndFolders.CheckForResourceInExecutablesFolder( "", s_ArchiverExe, ref executablePath ) )
            {
                errorMessage = "Cannot locate .garvitor file archive extractor.";
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
