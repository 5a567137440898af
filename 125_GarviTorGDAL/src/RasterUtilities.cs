/*
 * Maps a .tif or .png path to its world file (.tfw or .pgw). The extension test is exact-case, and
 * any other extension returns an empty string.
 */
using System.IO;

namespace GarviTor.GDAL
{
    public static class RasterUtilities
    {
        public static string GetWorldFilePath(string rasterFile)
        {
            var extension = Path.GetExtension(rasterFile);
            if (extension == ".tif") return Path.ChangeExtension(rasterFile, ".tfw");
            if (extension == ".png") return Path.ChangeExtension(rasterFile, ".pgw");

            return "";
        }
    }
}
