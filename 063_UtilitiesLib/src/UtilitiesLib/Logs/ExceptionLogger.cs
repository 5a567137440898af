/*
 * Writes the full details of an exception to a new file and returns that file's path.
 * ReportAndLogException names the file from the handled flag, the exception type and the current
 * UTC time. It places the file in an Exception folder under LogPathHelper.LoggingPath and writes
 * the text that ExtractExceptions builds. ExtractExceptions formats one exception with
 * ExtractException, adds each loader exception of a ReflectionTypeLoadException after a dashed
 * line, then recurses into the inner exception after a line of equals signs. A failed write is
 * reported through Logger instead of being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Logs
{
    public static class ExceptionLogger
    {
        private const string s_ExceptionDirectoryName = "Exception";
        private const char s_IllegalDateTimeChar = ':';
        private const char s_ReplacementDateTimeChar = '_';

        /// <summary>
        /// Logs an exception that the caller has caught and dealt with.
        /// </summary>
        public static string ReportAndLogException(Exception ex)
        {
            // The one-argument overload treats the exception as handled, which changes only the
            // "(handled)" prefix of the file name.
            return ReportAndLogException(ex, true);
        }

        public static string ReportAndLogException(Exception ex, bool handled)
        {
            string exceptionFileName = $"({(handled ? "handled" : "un-handled")}){ex.GetType()}-{DateTime.UtcNow:o}.exp";
            // The "o" timestamp contains colons, which Windows file names cannot hold, so they
            // become underscores; the name is then the prefix, the full type name such as
            // System.IO.IOException, a dash, the timestamp and ".exp".
            exceptionFileName = exceptionFileName.Replace(s_IllegalDateTimeChar, s_ReplacementDateTimeChar);
            exceptionFileName = Path.Combine(LogPathHelper.LoggingPath.FullName, s_ExceptionDirectoryName, exceptionFileName);
            var file = new FileInfo(exceptionFileName);

            if (!file.Directory.Exists) file.Directory.Create();

            try
            {
                using (TextWriter writer = file.CreateText())
                {
                    writer.WriteLine(ExtractExceptions(ex));
                    writer.Flush();
                }
            }
            catch (IOException ioe)
            {
                // Only IOException is caught here, and the path is still returned even though the
                // file may be missing or partly written.
                Logger.Log("Could not log exception. Error: " + ioe.Message, nameof(ExceptionLogger), ApplicationLogType.Error);
            }
            return exceptionFileName;
        }

        private static string ExtractExceptions(Exception ex)
        {
            try
            {
                // A null exception gives an empty string, and the catch below turns any failure
                // while formatting into a lone newline, so this method returns text instead of
                // throwing.
                if (ex == null) return string.Empty;
                string exceptions = ExtractException(ex);

                //If this is a missing dll exception, get all of the info about it
                if (GetMissingAssemblies(ex, out Exception[] missingAssemblies))
                {
                    foreach (Exception missingAssemblyException in missingAssemblies)
                    {
                        // LoaderExceptions can hold null entries, which are skipped.
                        if (missingAssemblyException != null) exceptions = exceptions + ExtractSubException(missingAssemblyException);
                    }
                }

                //Get any inner exceptions
                if (ex.InnerException != null)
                {
                    // Recursion walks the whole inner-exception chain, and each level also gets
                    // its own loader exceptions.
                    exceptions = exceptions + "=========================================" + Environment.NewLine;
                    exceptions += ExtractExceptions(ex.InnerException);
                }
                return exceptions;
            }
            catch
            {
                return Environment.NewLine;
            }
        }

        private static string ExtractException(Exception ex)
        {
            // Each block is the type line, a blank line, the message, then the stack trace.
            return $"Exception type: {ex.GetType()}" + Environment.NewLine + Environment.NewLine +
                                    ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine;
        }

        private static bool GetMissingAssemblies(Exception ex, out Exception[] missingAssemblies)
        {
            if (ex.GetType() == typeof(ReflectionTypeLoadException))
            {
                missingAssemblies = ((ReflectionTypeLoadException)ex).LoaderExceptions;
                return true;
            }
            else
            {
                missingAssemblies = null;
                return false;
            }
        }

        private static string ExtractSubException(Exception ex)
        {
            const string s_DashSeperatorLine = "-----------------------------------------";

            return s_DashSeperatorLine + Environment.NewLine + ExtractException(ex);
        }
    }
}
