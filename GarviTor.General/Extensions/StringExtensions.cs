using System;
using System.IO;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Path and argument helpers for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text in double quotes, for a command-line argument that may hold spaces.
        /// </summary>
        public static string SurroundWithQuotes(this string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>
        /// folder/name.ext becomes folder/name{suffix}.ext.
        /// </summary>
        public static string AppendToFileName(this string filePath, string suffix)
        {
            return Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty,
                Path.GetFileNameWithoutExtension(filePath) + suffix + Path.GetExtension(filePath));
        }

        /// <summary>
        /// folder/name.ext becomes folder/name{suffix}.{extension}.
        /// </summary>
        public static string AppendToFileNameAndReplaceExtension(this string filePath, string suffix, string extension)
        {
            return AppendToFileName(filePath, suffix).ReplaceFileExtension(extension);
        }

        /// <summary>
        /// The path with its extension replaced (given with or without the dot).
        /// </summary>
        public static string ReplaceFileExtension(this string filePath, string extension)
        {
            return Path.ChangeExtension(filePath, extension.TrimStart('.'));
        }

        /// <summary>
        /// folder/name.ext becomes folder/{newName}.ext.
        /// </summary>
        public static string ReplaceFileName(this string filePath, string newName)
        {
            return Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty, newName + Path.GetExtension(filePath));
        }

        /// <summary>
        /// The path relative to the base path (a folder ends with a separator, otherwise the base is
        /// a file and its folder counts), with '/' separators on every platform.
        /// </summary>
        public static string UniversalRelativePathFrom(this string path, string basePath)
        {
            string baseFolder = basePath.EndsWith("/") || basePath.EndsWith("\\")
                ? basePath
                : Path.GetDirectoryName(Path.GetFullPath(basePath)) ?? string.Empty;
            return Path.GetRelativePath(Path.GetFullPath(baseFolder), Path.GetFullPath(path)).Replace('\\', '/');
        }
    }
}
