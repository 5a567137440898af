/*
 * Folder helpers: resolve the per-user local application data folder, check for files or write
 * access, pick the first folder that holds a given file, list subfolders in name order and empty a
 * folder. Expected failures come back through return values and out error strings rather than
 * exceptions. The delete helper logs each failure through Logger under one shared source name
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UtilitiesLib.Files;
using UtilitiesLib.Comparers;
using System.Security.AccessControl;
using System.Security.Principal;
using UtilitiesLib.Logs;
using UtilitiesLib.Localisation;

namespace Utilities.Directories
{
    public static class Directories
    {
        /// <summary>
        /// Source name passed to every Logger call in this class.
        /// </summary>
        const string s_LogSource = "Directories";
        #region Local AppData Folder Locations

        /// <summary>
        /// Returns the folder location of the product within LocalSettings within the user profile.
        /// </summary>
        /// <returns></returns>
        public static DirectoryInfo LocalAppDataProgramFolder()
        {
            // FriendlyName is normally the executable file name. Everything from the first dot on
            // is dropped, so "Tool.exe" gives "Tool" and "My.Tool.exe" gives "My".
            return LocalAppDataProgramFolder(AppDomain.CurrentDomain.FriendlyName.Split('.')[0]);
        }

        /// <summary>
        /// Returns the folder location of the product within LocalSettings within the user profile.
        /// </summary>
        /// <param name="programFolder"></param>
        /// <returns></returns>
        public static DirectoryInfo LocalAppDataProgramFolder(string programFolder)
        {
            // The result is LocalApplicationData\<company short name>\<programFolder>. The
            // DirectoryInfo only describes that path; it does not create the folder.
            return new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                ProductTerminologies.CompanyShortName, programFolder));
        }
        #endregion Local AppData Folder Locations

        /// <summary>
        /// Only UnauthorizedAccessException becomes false; a missing folder or another IO error
        /// still throws to the caller. An empty pattern counts all files, and only files in the top
        /// folder are checked.
        /// </summary>
        public static bool DirectoryHasReadableFiles(DirectoryInfo directory, string searchPattern = "")
        {
            try
            {
                if (searchPattern == string.Empty)
                {
                    return directory.GetFiles().Count() > 0;
                }
                else
                {
                    return directory.GetFiles(searchPattern).Count() > 0;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }            
        }

        public static bool GetFirstDirectoryContainingFile(IEnumerable<DirectoryInfo> directories, string filename, out DirectoryInfo directory)
        {
            // Folders are tested in the order the sequence yields them, so the first match wins
            // and later folders are not checked.
            foreach (var dir in directories)
            {
                if (File.Exists(Path.Combine(dir.FullName, filename)))
                {
                    directory = dir;
                    return true;
                }
            }
            directory = null;
            return false;
        }

        public static bool GetSubFoldersOrderedByName(string path, out IOrderedEnumerable<DirectoryInfo> directories, bool ascending, out string error)
        {
            if (!Directory.Exists(path))
            {
                error = ErrorStrings.DIRECTORY_DOES_NOT_EXIST;
                directories = null;
                return false;
            }
            var appRoot = new DirectoryInfo(path);
            if (ascending)
            {
                // Ordering is deferred: the sort runs when the sequence is enumerated, so the
                // Count below sorts once and each later enumeration by the caller sorts again.
                directories = appRoot.GetDirectories()?.OrderBy(x => x.Name, new AlphanumComparator());
            }
            else
            {
                directories = appRoot.GetDirectories()?.OrderByDescending(x => x.Name, new AlphanumComparator());
            }
            
            // An existing folder with no subfolders returns false, with an empty but non-null
            // sequence left in directories.
            if (directories == null || (directories.Count() < 1))
            {
                error = ErrorStrings.NO_DIRECTORIES_COULD_BE_FOUND;
                return false;
            }
            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Extension method on a path string; the result rests entirely on
        /// CurrentUserSecurity.HasAccess for the Write right.
        /// </summary>
        public static bool DoesDirectoryHaveWritePermissions(this string path)
        {
            var dirInfo = new DirectoryInfo(path);
            var security = new CurrentUserSecurity();
            return security.HasAccess(dirInfo, FileSystemRights.Write);
        }

        public static void DeleteAllFilesInDirectory(this string directory)
        {            
            try
            {
                // Null, blank or missing directories do nothing and log nothing.
                if (!string.IsNullOrWhiteSpace(directory) && Directory.Exists(directory))
                {
                    // Only files directly in the folder are enumerated; subfolders and their
                    // contents are left in place.
                    var files = Directory.EnumerateFiles(directory);
                    foreach (var file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            // A file that can't be deleted is logged and skipped, so the remaining
                            // files are still attempted.
                            Logger.Log($"Failed to delete file: {file}",
                                      s_LogSource,
                                      ApplicationLogType.Error,
                                      ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures raised while opening or reading the folder itself, since
                // EnumerateFiles reads lazily inside the loop above.
                Logger.Log($"Failed open directory: {directory}",
                          s_LogSource,
                          ApplicationLogType.Error,
                          ex);
            }
        }

    }
}
