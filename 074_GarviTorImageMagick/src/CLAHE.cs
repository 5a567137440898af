/*
 * Runs ImageMagick's contrast-limited adaptive histogram equalisation on one file, building the
 * -clahe geometry from tile size, bin count and clip limit.
 */
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick
{
    public static class CLAHE
    {
        public static bool ApplyCLAHE(string inputFile, int tileSizePercentage, int binCount, double clipLimit, string outputFile, System.Action<string> reporter, out string errorMessage)
        {
            //convert "inputFileName.png" -clahe 10x10%+128+1.5 "outputFileName.jpg"
            var arguments = $@"{inputFile.SurroundWithQuotes()} -clahe {tileSizePercentage}x{tileSizePercentage}%+{binCount}+{clipLimit.ToString(System.Globalization.CultureInfo.InvariantCulture)} {outputFile.SurroundWithQuotes()}";

            // The clip limit is formatted with the invariant culture so that locales with a comma
            // decimal separator still produce a valid geometry.
            if (!RunImageMagick.Run(arguments, reporter, out errorMessage))
                return false;
            errorMessage = "";
            return true;
        }
    }
}
