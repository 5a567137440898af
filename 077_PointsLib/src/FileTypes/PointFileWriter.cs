/*
 * Writes 3D point sets to point files in one output directory, choosing the format from the file
 * extension or from the method called. Each typed TryTo… method hands a factory for its format's
 * PointFile to TryWritePointFile. TryWritePointFile rejects empty input, builds the final name
 * with Files.TryBuildFileName, writes the file (directly or via a temp file), and confirms the
 * result exists. FullName, FileAlreadyExistsAction, WriteToTempFolderFirst and PointDecimalPlaces
 * are shared settings read on every write, so they must be set before calling. Failures come back
 * as false with a localized error string and are logged under one source tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PointsLib.Localisation;

using UtilitiesLib.Files;
using UtilitiesLib.Logs;

namespace PointsLib.FileTypes
{
    public class PointFileWriter
    {
        /// <summary>
        /// Source tag passed to every Logger.Log call made by this class.
        /// </summary>
        const string s_LogSource = "WritePointsToFile";

        /// <summary>
        /// Output directory. Every write combines it with the requested file name through
        /// Files.TryBuildFileName.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Passed to TryBuildFileName on every write. In the temp-folder path, Overwrite also
        /// deletes the existing target before the move.
        /// </summary>
        public FileAlreadyExistsWriteAction FileAlreadyExistsAction { get; set; } = FileAlreadyExistsWriteAction.IncrementFileName;

        /// <summary>
        /// When true, points are written to a system temp file first and then moved to the final
        /// name.
        /// </summary>
        public bool WriteToTempFolderFirst { get; set; }

        /// <summary>
        /// Copied onto each PointFile's DecimalPlaces before writing. What null means is left to
        /// the PointFile.
        /// </summary>
        public int? PointDecimalPlaces { get; set; }

        public PointFileWriter(string directory, bool incrementDirectoryNameIfExists = false)
        {
            if (incrementDirectoryNameIfExists)
            {
                // FullName takes whatever directory path the helper returns, which can differ from
                // the argument.
                FullName = UtilitiesLib.Extensions.StringExtensions.IncrementDirectoryNameIfExistsAndCreate(directory);
            }
            else
            {
                // Without incrementing, the directory is stored as given and is not created here.
                FullName = directory;
            }
        }

        /// <summary>
        /// Shared write path for the typed formats. pointFile builds the format-specific writer for
        /// a target path. Error and modifiedFileNameAndExtension are always assigned, on success
        /// and on failure.
        /// </summary>
        private bool TryWritePointFile<T>(I3DPointSet<T> points, Func<string, PointFile> pointFile, string filename, string extension, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            // Count() enumerates the set. Null or empty input fails before any name is built or
            // any file is touched.
            if (points == null || points.Count() < 1)
            {
                // nothing to write!
                error = ErrorStrings.FILE_CONTAINS_NO_RECORDS;
                DebugAndLog("Writing points file failed: " + error, ApplicationLogType.Error);
                modifiedFileNameAndExtension = string.Empty;
                return false;
            }

            // TryBuildFileName applies FileAlreadyExistsAction, and its error is passed through
            // unchanged.
            if (!Files.TryBuildFileName(FullName, filename, extension, FileAlreadyExistsAction, out string modifiedFileName, out error))
            {
                modifiedFileNameAndExtension = string.Empty;
                return false;
            }

            // Only the name and extension go back to the caller, not the directory.
            modifiedFileNameAndExtension = Path.GetFileName(modifiedFileName);

            DebugAndLog("Writing points to file: " + modifiedFileNameAndExtension, ApplicationLogType.Information);

            try
            {
                if (WriteToTempFolderFirst)
                {
                    // GetTempFileName already returns a full path, so Combine yields that path
                    // unchanged. The call also creates an empty file, which WriteFile then writes
                    // into.
                    var filePath = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                    var newPointFile = pointFile(filePath);
                    newPointFile.DecimalPlaces = PointDecimalPlaces;
                    newPointFile.WriteFile(points, filePath);

                    // if we want to overwrite, we need to delete the existing file first
                    if (FileAlreadyExistsAction == FileAlreadyExistsWriteAction.Overwrite)
                        System.IO.File.Delete(modifiedFileName);

                    // File.Move throws IOException if the destination exists, which is why
                    // Overwrite deletes first. With other actions, the name from TryBuildFileName
                    // is used as is.
                    System.IO.File.Move(filePath, modifiedFileName);
                }
                else
                {
                    var der = pointFile(modifiedFileName);
                    der.DecimalPlaces = PointDecimalPlaces;
                    der.WriteFile(points, modifiedFileName);
                }
            }
            catch (IOException ex)
            {
                // Only IOException is turned into a false result. Other exception types propagate
                // to the caller.
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                DebugAndLogException("Writing points file failed: " + ex.Message, ApplicationLogType.Error, ex);

                return false;
            }

            // Even when no exception was thrown, a missing file at the final path is reported as a
            // write failure.
            if (!File.Exists(modifiedFileName))
            {
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                DebugAndLog("Writing points file failed: " + error, ApplicationLogType.Error);


                return false;
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Picks the writer from the lowercased extension. For example, "scan.LAS" gives ".las" and
        /// goes to TryToLas. An unknown or missing extension returns INVALID_FILE_TYPE_SELECTED
        /// without logging.
        /// </summary>
        public bool TryWrite<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            // guess output type from fileName
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".3dp":
                    return TryTo3dp(points, fileName, out error);

                case ".las":
                    return TryToLas(points, fileName, out error);

                case ".laz":
                    return TryToLaz(points, fileName, out error);

                case ".csv":
                    return TryToCSV(points, fileName, out error);

                case ".txt":
                    return TryToTxt(points, fileName, out error);

                default:
                    error = ErrorStrings.INVALID_FILE_TYPE_SELECTED;
                    return false;
            }
        }

        /// <summary>
        /// Each format has two overloads. This form discards the final file name, and the other
        /// returns it.
        /// </summary>
        public bool TryTo3dp<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            return TryTo3dp(points, fileName, out _, out error);
        }

        public bool TryTo3dp<T>(I3DPointSet<T> points, string fileName, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            return TryWritePointFile(points, x => new ThreeDP.ThreeDPPointFile(x), fileName, ".3dp", out modifiedFileNameAndExtension, out error);
        }

        public bool TryToLas<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            return TryToLas(points, fileName, out _, out error);
        }

        public bool TryToLas<T>(I3DPointSet<T> points, string fileName, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            return TryWritePointFile(points, x => new LAS.LASPointFile(x), fileName, ".las", out modifiedFileNameAndExtension, out error);
        }


        public bool TryToLaz<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            return TryToLaz(points, fileName, out _, out error);
        }

        public bool TryToLaz<T>(I3DPointSet<T> points, string fileName, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            return TryWritePointFile(points, x => new LAZ.LAZPointFile(x), fileName, ".laz", out modifiedFileNameAndExtension, out error);
        }


        public bool TryToCSV<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            return TryToCSV(points, fileName, out _, out error);
        }

        public bool TryToCSV<T>(I3DPointSet<T> points, string fileName, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            return TryWritePointFile(points, x => new CSV.CSVPointFile(x), fileName, ".csv", out modifiedFileNameAndExtension, out error);
        }


        public bool TryToTxt<T>(I3DPointSet<T> points, string fileName, out string error) where T : I3DCoordinate
        {
            return TryToTxt(points, fileName, out _, out error);
        }

        /// <summary>
        /// .txt output goes through the same CSVPointFile writer as .csv and differs only in the
        /// extension.
        /// </summary>
        public bool TryToTxt<T>(I3DPointSet<T> points, string fileName, out string modifiedFileNameAndExtension, out string error) where T : I3DCoordinate
        {
            return TryWritePointFile(points, x => new CSV.CSVPointFile(x), fileName, ".txt", out modifiedFileNameAndExtension, out error);
        }

        public bool TryToFlexibleCSV<T>(IEnumerable<T> points, string fileName, out string error)
        {
            return TryToFlexibleCSV(points, fileName, out _, out error);
        }

        /// <summary>
        /// Bypasses TryWritePointFile, so there is no empty-input check, temp-folder step,
        /// IOException handling or existence check. Exceptions from WriteFile propagate. On a
        /// naming failure the out name is null, not empty.
        /// </summary>
        public bool TryToFlexibleCSV<T>(IEnumerable<T> points, string fileName, out string modifiedFileNameAndExtension, out string error)
        {
            if (!Files.TryBuildFileName(FullName, fileName, "csv", FileAlreadyExistsAction, out string modifiedFileName, out error))
            {
                modifiedFileNameAndExtension = null;
                return false;
            }

            modifiedFileNameAndExtension = Path.GetFileName(modifiedFileName);

            // Writes the file at the built name using the default column set.
            FileTypes.CSV.FlexibleCSVPointFile<T> file = new CSV.FlexibleCSVPointFile<T>(modifiedFileName, useDefaultColumns: true);
            file.DecimalPlaces = PointDecimalPlaces;
            file.WriteFile(points);

            error = string.Empty;

            return true;
        }

        private void DebugAndLog(string message, ApplicationLogType type)
        {
            Logger.Log(message, s_LogSource, type);
        }

        private void DebugAndLogException(string message, ApplicationLogType type, Exception ex)
        {
            Logger.Log(message, s_LogSource, type, ex);
        }
    }
}
