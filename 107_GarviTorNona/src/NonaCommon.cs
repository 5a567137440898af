/*
 * Picks the output type word for Nona scripts: PNG for a .png extension in any letter case,
 * otherwise JPEG.
 */
using System.IO;

namespace GarviTor.Nona
{
    public static class NonaCommon
    {
        public static string ScriptOutputFileTypeString(string filePath)
        {
            var outputType = "JPEG";
            if (Path.GetExtension(filePath).ToLower() == ".png") outputType = "PNG";
            return outputType;
        }
    }
}
