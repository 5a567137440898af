/*
 * Finds and creates the folder that logs and exception files go into. The first read of
 * LoggingPath runs MakeLoggingTarget once through Lazy. It uses LogParentFolder if set, otherwise
 * a Directories program folder, named by ProgramFolderOverride when that is non-empty. It then
 * appends a dated subfolder. Both setters must run before that first read, and the date stays
 * fixed afterwards.
 */
using System;
using System.IO;
using UtilitiesLib.Extensions;
using Utilities.Directories;

namespace UtilitiesLib.Logs
{
    internal static class LogPathHelper
    {
        private static readonly Lazy<DirectoryInfo> s_LoggingTarget = new Lazy<DirectoryInfo>(MakeLoggingTarget);
        /// <summary>
        /// Gives "Log_" followed by the year, month and day of the local date.
        /// </summary>
        private const string s_LogFolderFormat = "Log_{0:yyyy_MM_dd}";

        public static DirectoryInfo LogParentFolder { private get; set; }
        public static string ProgramFolderOverride { private get; set; }

        public static DirectoryInfo LoggingPath => s_LoggingTarget.Value;

        private static DirectoryInfo MakeLoggingTarget()
        {
            if (LogParentFolder == null)
            {
                if (ProgramFolderOverride.NotNullOrEmpty())
                {
                    LogParentFolder = Directories.LocalAppDataProgramFolder(ProgramFolderOverride);
                }
                else
                {
                    LogParentFolder = Directories.LocalAppDataProgramFolder();
                }
            }

            DirectoryInfo folder = new DirectoryInfo(Path.Combine(LogParentFolder.FullName,
                string.Format(s_LogFolderFormat, DateTime.Now)));
            if (!folder.Exists)
            {
                folder.Create();
            }

            return folder;
        }
    }
}
