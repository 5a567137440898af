/*
 * Cuts an image into a horizontal-by-vertical grid of tiles through ImageMagick.
 */
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick.Functions
{
    public static class Split
    {
        public static bool IMSplit(string inputFile, int horizontalTiles, int verticalTiles, string outputFile, System.Action<string> reporter, out string errorMessage)
        {
            // +repage clears the offsets each tile keeps from the original canvas.
            var arguments = $@"{inputFile.SurroundWithQuotes()} -crop {horizontalTiles}x{verticalTiles}@ +repage {outputFile.SurroundWithQuotes()}";
            return RunImageMagick.Run(arguments, reporter, out errorMessage);
        }
    }
}
