/*
 * Crops an image to a rectangle through ImageMagick.
 */
using System.Drawing;
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick
{
    public static class Crop
    {
        public static bool IMCrop(string inputFile, Rectangle cropArea, string outputFile, System.Action<string> reporter, out string errorMessage )
        {
            // The format +0;-0;+0 always writes a sign on each offset, so a 100x50 area at X=10,
            // Y=-5 becomes 100x50+10-5.
            string arguments = $@"{inputFile.SurroundWithQuotes()} -crop {cropArea.Width}x{cropArea.Height}{cropArea.X:+0;-0;+0}{cropArea.Y:+0;-0;+0} {outputFile.SurroundWithQuotes()}";
            return RunImageMagick.Run(arguments, reporter, out errorMessage);
        }
    }
}
