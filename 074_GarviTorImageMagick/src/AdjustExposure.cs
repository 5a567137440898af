/*
 * Brightens or darkens an image by a number of stops, using one ImageMagick command run by
 * RunImageMagick.
 */
using System;
using System.Globalization;
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick
{
    public static class AdjustExposure
    {
        public static bool IMAdjustExposure(string inputFile, double exposure, string outputFile, Action<string> reporter, out string errorMessage)
        {
            // Multiplies pixel values in linear RGB by 2^exposure, so exposure 1 doubles them and
            // -1 halves them.
            string arguments = $@"{inputFile.SurroundWithQuotes()} -colorspace RGB -evaluate multiply {Math.Pow(2, exposure).ToString(CultureInfo.InvariantCulture)} -colorspace sRGB {outputFile.SurroundWithQuotes()}";
            return RunImageMagick.Run(arguments, reporter, out errorMessage);
        }
    }
}
