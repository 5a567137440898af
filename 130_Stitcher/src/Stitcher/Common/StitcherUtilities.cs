/*
 * Shared naming values for the stitcher: the F and R suffixes that mark forward and rearward
 * inputs, the accepted image extensions, and a builder for warnings about undeletable files.
 */
using System.Collections.Generic;
using GarviTor.General.FileHandling;

namespace Stitcher.Common
{
    public static class StitcherUtilities
    {
        public static char ForwardFileSuffix => 'F';
        public static char RearwardFileSuffix => 'R';
        /// <summary>
        /// An expression-bodied property with a collection expression builds a new array on each
        /// access, so changing one copy does not affect later reads.
        /// </summary>
        public static char[] InputFileSuffices => [ForwardFileSuffix, RearwardFileSuffix];
        public static List<string> ImageFileExtensionsLower => [FileTypeUtilities.JPGFileExtension, FileTypeUtilities.PNGFileExtension];


        /// <summary>
        /// Each nonzero count adds a line prefixed with CRLF, with the noun in plural when the
        /// count is above 1. For example, (1, 3) gives "1 image file could not be deleted." and "3
        /// script files could not be deleted.", and (0, 0) returns an empty string.
        /// </summary>
        public static string FilesCouldntBeDeletedMessage(int imageFilesThatCouldntBeDeleted, int scriptsThatCouldntBeDeleted)
        {
            string message = "";
            if (imageFilesThatCouldntBeDeleted > 0)
            {
                message += $"\r\n{imageFilesThatCouldntBeDeleted} image file{(imageFilesThatCouldntBeDeleted > 1 ? "s " : " ")}could not be deleted.";
            }
            if (scriptsThatCouldntBeDeleted > 0)
            {
                message += $"\r\n{scriptsThatCouldntBeDeleted} script file{(scriptsThatCouldntBeDeleted > 1 ? "s " : " ")}could not be deleted.";
            }
            return message;
        }
    }
}
