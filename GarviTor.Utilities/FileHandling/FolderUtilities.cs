using System;
using System.IO;
using System.Linq;

namespace GarviTor.Utilities.FileHandling
{
    public static class FolderUtilities
    {
        /// <summary>
        /// Creates the folder (and its parents) if it does not exist.
        /// </summary>
        public static bool CreateFolder(string folderPath, out string errorMessage)
        {
            errorMessage = string.Empty;

            // An empty folder path (the folder of a bare file name) is the working folder.
            if (string.IsNullOrEmpty(folderPath))
            {
                return true;
            }

            try
            {
                Directory.CreateDirectory(folderPath);
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"The folder '{folderPath}' could not be created: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Creates the folder that will hold the file.
        /// </summary>
        public static bool CreateFolderForFile(string filePath, string fileDescription, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(filePath))
            {
                errorMessage = $"No {fileDescription} file path was given.";
                return false;
            }

            string folder;
            try
            {
                folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            }
            catch (Exception ex)
            {
                errorMessage = $"The {fileDescription} file path '{filePath}' is not valid: {ex.Message}";
                return false;
            }

            if (string.IsNullOrEmpty(folder))
            {
                return true;
            }

            if (!CreateFolder(folder, out errorMessage))
            {
                errorMessage = $"The folder for the {fileDescription} file could not be created. {errorMessage}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the folder holds files and every one of them is a JPEG or PNG image.
        /// </summary>
        public static bool FolderContainsOnlyImageFiles(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return false;
            }

            var files = Directory.GetFiles(folderPath);
            return files.Length > 0 && files.All(x => JpegFileUtilites.HasJpegHeader(x) || PngFileUtilites.HasPngHeader(x));
        }
    }
}
