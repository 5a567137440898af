using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarviTor.Utilities.FileHandling
{
    /// <summary>
    /// Checks made before a file is read or written. Each check names the file by its description
    /// in the error message and throws nothing.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// True when the path names an existing file.
        /// </summary>
        public static bool ValidateFileForReading(this string filePath, string fileDescription, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(filePath))
            {
                errorMessage = $"No {Describe(fileDescription)}file path was given.";
                return false;
            }

            if (!File.Exists(filePath))
            {
                errorMessage = $"The {Describe(fileDescription)}file '{filePath}' does not exist.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the path is a legal file path whose folder exists or can be created, and that
        /// is not an existing read-only file.
        /// </summary>
        public static bool ValidateFileForWriting(this string filePath, string fileDescription, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!ValidateFilePath(filePath, fileDescription, ref errorMessage))
            {
                return false;
            }

            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                if (File.Exists(filePath) && new FileInfo(filePath).IsReadOnly)
                {
                    errorMessage = $"The {Describe(fileDescription)}file '{filePath}' is read-only.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"The {Describe(fileDescription)}file '{filePath}' cannot be written: {ex.Message}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the path is given, holds no invalid characters and names a file (not a
        /// folder).
        /// </summary>
        public static bool ValidateFilePath(this string filePath, string fileDescription, ref string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                errorMessage = $"No {Describe(fileDescription)}file path was given.";
                return false;
            }

            if (filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ||
                Path.GetFileName(filePath).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                errorMessage = $"The {Describe(fileDescription)}file path '{filePath}' is not valid.";
                return false;
            }

            if (string.IsNullOrEmpty(Path.GetFileName(filePath)) || Directory.Exists(filePath))
            {
                errorMessage = $"The {Describe(fileDescription)}file path '{filePath}' does not name a file.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes the file if it exists; a failure is passed to the callback, not thrown.
        /// </summary>
        public static void AttemptFileDelete(string filePath, Action<string> onFileDeleteFail)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                onFileDeleteFail?.Invoke($"Could not delete '{filePath}': {ex.Message}");
            }
        }

        /// <summary>
        /// Deletes the file if it exists. False when it exists and could not be deleted.
        /// </summary>
        public static bool CrossPlatformDeleteFileIfExists(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The deepest folder that holds all the files (empty when they share none).
        /// </summary>
        public static string CommonParentFolder(IEnumerable<string> filePaths)
        {
            var folders = filePaths.Select(x => Path.GetDirectoryName(Path.GetFullPath(x)) ?? string.Empty).ToList();
            if (folders.Count == 0)
            {
                return string.Empty;
            }

            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var common = folders[0].Split(separators).ToList();
            foreach (var parts in folders.Skip(1).Select(x => x.Split(separators)))
            {
                int shared = 0;
                while (shared < common.Count && shared < parts.Length && string.Equals(common[shared], parts[shared], StringComparison.Ordinal))
                {
                    shared++;
                }
                common.RemoveRange(shared, common.Count - shared);
            }

            string result = string.Join(Path.DirectorySeparatorChar.ToString(), common);
            return result.Length == 0 && folders[0].StartsWith(Path.DirectorySeparatorChar.ToString()) ? Path.DirectorySeparatorChar.ToString() : result;
        }

        private static string Describe(string fileDescription)
        {
            return string.IsNullOrEmpty(fileDescription) ? string.Empty : fileDescription + " ";
        }
    }
}
