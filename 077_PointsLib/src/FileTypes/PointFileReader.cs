/*
 * Exception-free wrappers that read a whole point file and report failure through a bool and an
 * error string. Each call logs the attempt and returns FILE_DOES_NOT_EXIST if the file is missing.
 * Typed reads go through PointFile.GetPointFile and a reader delegate chosen by the public method.
 * CSV reads use FlexibleCSVPointFile directly. A null or empty result is reported as a failed
 * load.
 */
using PointsLib.FileTypes.CSV;
using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UtilitiesLib.Logs;
namespace PointsLib.FileTypes
{
    /// <summary>
    /// Helper methods for reading point files without throwing on failure.
    /// </summary>
    public static class PointFileReader
    {
        private const string s_LogSource = "PointFileReader";

        public static bool TryReadI3DCoordinate(string filePath, out I3DPointSet<I3DCoordinate> points, out string error, Action<double> reportProgress = null)
        {
            return TryReadPointFile(filePath, pointFile => pointFile.Read(reportProgress, 0), out points, out error);
        }

        public static bool TryReadI3DIntensityPoint(string filePath, out I3DPointSet<I3DIntensityPoint> points, out string error, Action<double> reportProgress = null)
        {
            return TryReadPointFile(filePath, pointFile => pointFile.ReadWithIntensity(reportProgress, 0), out points, out error);
        }

        public static bool TryReadI3D16BitIntensityPoint(string filePath, out I3DPointSet<I3D16BitIntensityPoint> points, out string error, Action<double> reportProgress = null)
        {
            return TryReadPointFile(filePath, pointFile => pointFile.ReadWithIntensity16(reportProgress, 0), out points, out error);
        }

        public static bool TryReadISICKScannerPoint3D(string filePath, out I3DPointSet<ISICKScannerPoint3D> points, out string error, Action<double> reportProgress = null)
        {
            return TryReadPointFile(filePath, pointFile => pointFile.ReadSickScannerPoints(reportProgress, 0), out points, out error);
        }

        public static bool TryReadI3DIntenseTaggedPoint(string filePath, out I3DPointSet<I3DIntenseTaggedPoint> points, out string error, Action<double> reportProgress = null)
        {
            return TryReadPointFile(filePath, pointFile => pointFile.ReadIntenseTaggedPoints(reportProgress, 0), out points, out error);
        }

        public static bool TryReadCSV<T>(string filePath, out IReadOnlyList<T> points, out string error, bool enforceColumns = true, Action<double> reportProgress = null)
        {
            Logger.Log("Attempting to read filepath: " + filePath, s_LogSource, ApplicationLogType.Information);

            if (!File.Exists(filePath))
            {
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                points = null;
                return false;
            }

            // Built outside the try, so an exception from the constructor reaches the caller.
            FlexibleCSVPointFile<T> csvFile = new FlexibleCSVPointFile<T>(filePath, true);
            // Only IO, argument and file-format exceptions are turned into a false result with the
            // exception's own message; other exceptions propagate.
            try
            {
                points = csvFile.Read(0, enforceColumns, reportProgress);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is FileFormatException)
            {
                DebugAndLogException(ex.Message, ApplicationLogType.Error, ex);
                error = ex.Message;
                points = null;
                return false;
            }

            // A read that succeeds but yields no points still counts as a failure.
            if (points == null || points.Count == 0)
            {
                error = ErrorStrings.FILE_LOAD_WAS_UNSUCCESSFUL;
                points = null;
                return false;
            }

            // Success leaves error empty here but null in TryReadPointFile, so callers should test
            // the returned bool.
            error = string.Empty;
            return true;
        }

        private static bool TryReadPointFile<T>(string filePath, Func<PointFile, IEnumerable<T>> reader, out I3DPointSet<T> points, out string error) where T : I3DCoordinate
        {
            Logger.Log("Attempting to read filepath: " + filePath, s_LogSource, ApplicationLogType.Information);

            if (!File.Exists(filePath))
            {
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                points = null;
                return false;
            }

            IEnumerable<T> readPoints;
            try
            {
                // Factory lookup, open, read and close all sit in one try, so an unknown extension
                // or any read error gives the same generic message; the real message is only
                // logged.
                PointFile pointFile = PointFile.GetPointFile(new FileInfo(filePath));
                pointFile.OpenForReading();
                readPoints = reader(pointFile);
                // Close runs only after the reader delegate has returned its results.
                pointFile.Close();
            }
            catch (Exception ex)
            {
                DebugAndLogException("File failed to load Exception - " + ex.Message, ApplicationLogType.Error, ex);
                error = ErrorStrings.FILE_LOAD_WAS_UNSUCCESSFUL;
                points = null;
                return false;
            }

            if (readPoints == null || readPoints.Count() == 0)
            {
                error = ErrorStrings.FILE_LOAD_WAS_UNSUCCESSFUL;
                points = null;
                return false;
            }

            points = readPoints.AsI3DPointSet();
            Logger.Log(string.Format("Successfully read file. Number of points: {0}", points.Count), s_LogSource, ApplicationLogType.Information);
            // Error is null on success, unlike TryReadCSV, which returns an empty string.
            error = null;
            return true;
        }

        /// <summary>
        /// One logging path, tagged with this class's log source.
        /// </summary>
        private static void DebugAndLogException(string message, ApplicationLogType type, Exception ex)
        {
            Logger.Log(message, s_LogSource, type, ex);
        }
    }
}
