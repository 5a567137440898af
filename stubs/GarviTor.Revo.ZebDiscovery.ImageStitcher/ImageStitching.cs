// Stand-in for the ZEB Discovery image stitching engine, which turns a camera folder's frames
// into panoramas; the engine is not in the repository, so Stitch refuses with a clear message.
using System;
using System.IO;

namespace GarviTor.Revo.ZebDiscovery.ImageStitcher
{
    public class ImageStitching
    {
        /// <summary>
        /// The folder the stitched images of a camera folder go to (inside it).
        /// </summary>
        public static string ImageFolderPath(string cameraFilesFolder) => Path.Combine(cameraFilesFolder, "StitchedImages");

        public bool Stitch(string cameraFilesFolder, StitcherOptions options, Action<string> reporter, out string errorMessage)
        {
            errorMessage = "The ZEB Discovery image stitching engine is not part of this build.";
            return false;
        }
    }
}
