using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarviTor.Utilities.WPF.Behaviors
{
    /// <summary>
    /// Image files that WPF bitmaps decode.
    /// </summary>
    public static class BitmapFileUtilities
    {
        private static readonly string[] s_BitmapExtensions =
            { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff", ".gif" };

        /// <summary>
        /// The bitmap files directly in a folder, by name; empty if the folder does not exist.
        /// </summary>
        public static List<string> BitmapFilesInFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                return new List<string>();
            return Directory.EnumerateFiles(folderPath)
                .Where(f => s_BitmapExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
