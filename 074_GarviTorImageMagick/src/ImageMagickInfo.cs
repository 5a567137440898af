/*
 * Decides which ImageMagick executable to call and whether it is present. On Unix it expects a
 * convert binary in the package folder reported by UnixUtilities. Elsewhere it expects magick.exe
 * in an ImageMagick folder beside the calling executable. RunImageMagick uses the binaryToCall
 * result, which is set even when the check fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.General.CrossPlatform;
using GarviTor.General.FileHandling;

namespace GarviTor.ImageMagick
{
    public static class ImageMagickInfo
    {
        static string s_ImageMagickUnixBinaryName = "convert";
        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        static string s_ImageMagickFolder = Path.Combine(PathUtilities.GetFolderOfCallingExecutable(), "ImageMagick");
        static string s_ResourcesNotFoundMessage = "Cannot locate required ImageMagick resources to process.";

        public static string ImageMagickExeFile => Path.Combine(s_ImageMagickFolder, "magick.exe");

        public static List<string> RequiredImageMagickFiles => new List<string> { ImageMagickExeFile };

        public static bool ResourcesFound(out string errorMessage)
        {
            return ResourcesFound(out var _, out errorMessage);
        }

        public static bool ResourcesFound(out string binaryToCall, out string errorMessage)
        {
            errorMessage = "";

            if (UnixUtilities.AreOnUnix())
            {
                // Only the bare name is handed back, while the existence check below uses the full
                // package path.
                binaryToCall = s_ImageMagickUnixBinaryName;
                if (!File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_ImageMagickUnixBinaryName)))
                {
                    errorMessage = s_ResourcesNotFoundMessage;
                    return false;
                }

                return true;
            }

            binaryToCall = ImageMagickExeFile;
            // The list holds magick.exe alone, so this checks that single file. Any further
            // required files would be checked here as well.
            if (!RequiredImageMagickFiles.All(x => File.Exists(x)))
            {
                errorMessage = s_ResourcesNotFoundMessage;
                return false;
            }

            return true;
        }
    }
}
