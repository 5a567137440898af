/*
 * Builds file dialog filter strings, lists files by extension, waits for locked files, and copies
 * or moves files between folders. Each copy and move first resolves its target path through
 * TryBuildFileName, which applies the FileAlreadyExistsWriteAction to a name clash. Batch copies
 * and moves list the source folder with TryGetFilesInDirectory and stop at the first file that
 * fails, leaving files already handled where they are. Failures come back as false plus an
 * ErrorStrings message, and caught exceptions are logged under the source "Files".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities.Actions;
using Utilities.Directories;
using UtilitiesLib.Extensions;
using UtilitiesLib.Localisation;
using UtilitiesLib.Logs;

namespace UtilitiesLib.Files
{
    public static class Files
    {
        /// <summary>
        /// Exception type handed to ActionMethods.WaitForAction together with each waiting action.
        /// </summary>
        private static readonly Type s_IOExceptionType = typeof(IOException);
        private const string s_LogSource = "Files";
        private static readonly string s_AllFilesFilter = $"{UIStrings.ALL_FILES}(*.*) | *.*";

        public static string FileDialogFilterCreator()
        {
            return s_AllFilesFilter;
        }
        /// <summary>
        /// Builds one label/pattern pair per tuple and joins the pairs with "|". Each tuple goes
        /// through the params overload, so a null or empty extension array there throws
        /// ArgumentException.
        /// </summary>
        public static string FileDialogFilterCreator(IEnumerable<(string, string[])> filters, bool AppendAllFiles = false)
        {
            List<string> filtersStrings = filters.Select(x => FileDialogFilterCreator(x.Item1, x.Item2)).ToList();
            if (AppendAllFiles)
            {
                filtersStrings.Add(s_AllFilesFilter);
            }

            return string.Join("|", filtersStrings);
        }
        /// <summary>
        /// Example: name "Images" with "png" and ".jpg" gives "Images (*.png, *.jpg)|*.png;*.jpg".
        /// </summary>
        public static string FileDialogFilterCreator(string name, params string[] filters)
        {
            // Only a null or empty array is rejected; an array of blank strings passes and yields
            // an empty pattern list.
            if (filters is null || filters.Count() == 0)
            {
                throw new ArgumentException("filters");
            }

            var filterExtensions = FormatExtensionsToFilters(filters);

            return string.Format("{0} ({1})|{2}", name, string.Join(", ", filterExtensions), string.Join(";", filterExtensions));
        }

        /// <summary>
        /// Opening with FileShare.None succeeds only when no other handle conflicts. Otherwise the
        /// open throws IOException, the type passed to WaitForAction with the timeout. The stream
        /// is closed at once, so a successful probe keeps no lock.
        /// </summary>
        public static void WaitForFile(string path, FileAccess fileAccess, int timeout)
        {
            ActionMethods.WaitForAction(() =>
            {
                var info = new FileInfo(path);
                info.Open(FileMode.Open, fileAccess, FileShare.None).Close();
                return;
            }, timeout, s_IOExceptionType);
        }
        public static void WaitForFile(string path, int timeout)
        {
            WaitForFile(path, FileAccess.Read, timeout);
        }
        /// <summary>
        /// Runs SetLastWriteTime through WaitForAction with the same IOException type as
        /// WaitForFile.
        /// </summary>
        public static void TrySetLastWriteTime(string path, DateTime lastWriteTime, int timeout)
        {
            ActionMethods.WaitForAction(() => { System.IO.File.SetLastWriteTime(path, lastWriteTime); }, timeout, s_IOExceptionType);
        }

        public static bool TryGetFilesInDirectory(string directory, out IEnumerable<FileInfo> files, params string[] validExtensions)
        {
            return TryGetFilesInDirectory(directory, out files, false, validExtensions);
        }
        /// <summary>
        /// Extensions are compared to FileInfo.Extension, which includes the dot, so pass ".txt",
        /// not "txt"; case is ignored and an empty list keeps every file. A missing folder gives
        /// false with files null; no match gives false with an empty sequence.
        /// </summary>
        public static bool TryGetFilesInDirectory(string directory, out IEnumerable<FileInfo> files, bool searchSubfolders, params string[] validExtensions)
        {
            files = null;
            List<string> extensions = validExtensions.Select(x => x.ToLowerInvariant()).ToList();
            if (!Directory.Exists(directory))
            {
                return false;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            files = directoryInfo.GetFiles("*.*", searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            if (validExtensions.Any())
            {
                // The filter is deferred and runs again over the fetched array each time files is
                // enumerated.
                files = files.Where(s => extensions.Contains(s.Extension.ToLowerInvariant()));
            }

            if (files.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns paths rather than FileInfo objects, and an empty array for a missing folder.
        /// EnumerateFiles is lazy, so listing, filtering and any IO error happen when the caller
        /// enumerates.
        /// </summary>
        public static IEnumerable<string> GetFilesInDirectory(string directory, params string[] validExtensions)
        {
            IEnumerable<string> extensions = validExtensions.Select(x => x.ToLowerInvariant());
            if (!Directory.Exists(directory))
            {
                return Array.Empty<string>();
            }

            IEnumerable<string> files = Directory.EnumerateFiles(directory, "*.*", SearchOption.TopDirectoryOnly);
            if (validExtensions.Any())
            {
                files = files.Where(s => extensions.Contains(Path.GetExtension(s).ToLowerInvariant()));
            }

            return files;
        }

        /// <summary>
        /// Gives false with files null when nothing passes selectionCondition. The returned filter
        /// is deferred, so the condition runs for the Count check and again on each later
        /// enumeration.
        /// </summary>
        public static bool GetFilesInDirectory(DirectoryInfo directory, Func<FileInfo, bool> selectionCondition, out IEnumerable<FileInfo> files)
        {
            files = directory.GetFiles()?.Where(x => selectionCondition(x));
            if (files is null || files.Count() < 1)
            {
                files = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The folder comes from GetFirstDirectoryContainingFile, then the file is found again by
        /// an exact, case-sensitive Name match. If that second lookup fails, file is null while
        /// directory keeps what the first call set.
        /// </summary>
        public static bool GetFirstFileInOrderedDirectories(IEnumerable<DirectoryInfo> directories, string filename, out FileInfo file, out DirectoryInfo directory)
        {
            if (Utilities.Directories.Directories.GetFirstDirectoryContainingFile(directories, filename, out directory))
            {
                if (GetFilesInDirectory(directory, x => x.Name == filename, out IEnumerable<FileInfo> files))
                {
                    file = files.First();
                    return true;
                }
            }

            file = null;
            return false;
        }

        /// <summary>
        /// The first non-space character picks the form: "txt" and ".txt" both become "*.txt", and
        /// "*.txt" is kept. The untrimmed string is what gets added, and blank entries are skipped.
        /// </summary>
        private static List<string> FormatExtensionsToFilters(IEnumerable<string> extensions)
        {
            List<string> filters = new List<string>();
            foreach (string extension in extensions)
            {
                if (string.IsNullOrWhiteSpace(extension))
                {
                    continue;
                }

                switch (extension.Trim()?.FirstOrDefault())
                {
                    case '*':
                        filters.Add(extension);
                        break;
                    case '.':
                        filters.Add($"*{extension}");
                        break;
                    default:
                        filters.Add($"*.{extension}");
                        break;
                }
            }

            return filters;
        }

        public static bool TryBuildFileName(string directory, string filename, string newExtension, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string newFileName, out string error)
        {
            string currentFullFileName = Path.Combine(directory, filename);
            return TryBuildFileName(currentFullFileName, newExtension, fileAlreadyExistsAction, out newFileName, out error);
        }
        /// <summary>
        /// Path.ChangeExtension accepts the extension with or without a dot, so "csv" and ".csv"
        /// both give name.csv.
        /// </summary>
        public static bool TryBuildFileName(string currentFullFileName, string newExtension, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string newFileName, out string error)
        {
            newFileName = Path.ChangeExtension(currentFullFileName, newExtension);
            return TryBuildFileName(newFileName, fileAlreadyExistsAction, out newFileName, out error);
        }
        /// <summary>
        /// A free path comes back unchanged. For an existing path, IncrementFileName returns the
        /// name from IncrementFilenameIfExists, and Fail returns false with an empty name. Any
        /// other action, such as Overwrite, returns the existing path for the caller to replace.
        /// </summary>
        public static bool TryBuildFileName(string currentFullFileName, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string newFileName, out string error)
        {
            if (File.Exists(currentFullFileName))
            {
                switch (fileAlreadyExistsAction)
                {
                    case FileAlreadyExistsWriteAction.IncrementFileName:
                        newFileName = currentFullFileName.IncrementFilenameIfExists();
                        error = string.Empty;
                        return true;
                    case FileAlreadyExistsWriteAction.Fail:
                        newFileName = string.Empty;
                        error = ErrorStrings.UNABLE_TO_WRITE_FILE_FILE_ALREADY_EXISTS;
                        return false;
                    default:
                        break;
                }
            }
            newFileName = currentFullFileName;
            error = string.Empty;
            return true;
        }

        /// <summary>
        /// A missing source folder, or one with no matching files, counts as success. The first
        /// failing file stops the loop with its error. Files copied before that stay copied, and an
        /// IOException while listing becomes UNABLE_TO_COPY_FILES.
        /// </summary>
        public static bool CopyAllFilesTo(string baseDirectory, string targetDirectory, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error, params string[] validExtensions)
        {
            try
            {
                if (TryGetFilesInDirectory(baseDirectory, out IEnumerable<FileInfo> files, validExtensions))
                {
                    foreach (FileInfo file in files)
                    {
                        if (!CopyFile(targetDirectory, file, fileAlreadyExistsAction, out error))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                DebugAndLogException($"Failed to copy files from '{baseDirectory}' to '{targetDirectory}'", ApplicationLogType.Error, ex);
                error = ErrorStrings.UNABLE_TO_COPY_FILES;
                return false;
            }
            error = string.Empty;
            return true;
        }
        public static bool CopyFile(string targetDirectory, FileInfo file, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            // Only Overwrite lets CopyTo replace a target. Fail has already stopped at the name
            // check, and IncrementFileName yields a free name.
            bool overwriteFile = fileAlreadyExistsAction == FileAlreadyExistsWriteAction.Overwrite;

            // On a Fail clash, the error set by TryBuildFileName is what the caller receives.
            if (TryBuildFileName(Path.Combine(targetDirectory, file.Name), fileAlreadyExistsAction, out string duplicationFileName, out error))
            {
                try
                {
                    file.CopyTo(duplicationFileName, overwriteFile);
                }
                catch (Exception ex)
                {
                    DebugAndLogException($"Failed to copy '{file.FullName}' to '{targetDirectory}'", ApplicationLogType.Error, ex);
                    error = ErrorStrings.UNABLE_TO_COPY_FILES;
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as CopyAllFilesTo. MoveFile does not catch its own exceptions, so
        /// an IOException from a single move also lands in this catch.
        /// </summary>
        public static bool MoveAllFilesTo(string baseDirectory, string targetDirectory, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error, params string[] validExtensions)
        {
            try
            {
                if (TryGetFilesInDirectory(baseDirectory, out IEnumerable<FileInfo> files, validExtensions))
                {
                    foreach (FileInfo file in files)
                    {
                        if (!MoveFile(file, targetDirectory, fileAlreadyExistsAction, out error))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                DebugAndLogException($"Failed to move files from '{baseDirectory}' to '{targetDirectory}'", ApplicationLogType.Error, ex);
                error = ErrorStrings.UNABLE_TO_MOVE_FILES;
                return false;
            }
            error = string.Empty;
            return true;
        }
        public static bool MoveFile(FileInfo file, string targetDirectory, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            return MoveFile(file, targetDirectory, file.Name, fileAlreadyExistsAction, out error);
        }
        public static bool MoveFile(FileInfo file, string targetDirectory, string newFileName, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            return MoveFile(file, targetDirectory, newFileName, fileAlreadyExistsAction, out _, out error);
        }
        /// <summary>
        /// newFullFileName is the path actually used, which differs from the requested name after
        /// an IncrementFileName rename.
        /// </summary>
        public static bool MoveFile(FileInfo file, string targetDirectory, string newFileName, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string newFullFileName, out string error)
        {
            bool overwriteFile = fileAlreadyExistsAction == FileAlreadyExistsWriteAction.Overwrite;
            if (TryBuildFileName(Path.Combine(targetDirectory, newFileName), fileAlreadyExistsAction, out newFullFileName, out error))
            {
                // FileInfo.MoveTo(string) throws when the target exists, so Overwrite deletes the
                // old target first.
                if (overwriteFile && File.Exists(newFullFileName))
                {
                    File.Delete(newFullFileName);
                }
                file.MoveTo(newFullFileName);
                return true;
            }
            return false;
        }

        private static void DebugAndLogException(string message, ApplicationLogType type, Exception ex)
        {
            Logger.Log(message, s_LogSource, type, ex);
        }

    }
}
