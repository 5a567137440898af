/*
 * Rotates an image by any angle through one ImageMagick command run by RunImageMagick.
 */
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick
{
    public static class Rotate
    {
        public static bool IMRotate(string inputFile, double angle, string outputFile, System.Action<string> reporter, out string errorMessage)
        {
            // Invariant culture keeps an angle of 12.5 as 12.5 rather than 12,5 in comma-decimal
            // locales.
            var arguments = $@"{inputFile.SurroundWithQuotes()} -rotate {angle.ToString(System.Globalization.CultureInfo.InvariantCulture)} {outputFile.SurroundWithQuotes()}";
            return RunImageMagick.Run(arguments, reporter, out errorMessage);
        }
    }
}
