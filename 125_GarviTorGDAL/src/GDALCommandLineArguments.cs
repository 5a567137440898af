/*
 * Builds argument strings for the GDAL command-line tools, quoting each file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.General.Extensions;

namespace GarviTor.GDAL
{
    public static class GDALCommandLineArguments
    {
        /// <summary>
        /// gdalwarp arguments: overwrite the output, ignore geotransforms on both source and
        /// destination, ZIP-compress, and write a .tfw. Then come every quoted input and, last, the
        /// quoted output.
        /// </summary>
        public static string CombineTiffs(List<string> inputFilePaths, string outputFilePath)
        {
            List<string> values = new List<string>()
            {
                "-overwrite",
                "-to SRC_METHOD=NO_GEOTRANSFORM",
                "-to DST_METHOD=NO_GEOTRANSFORM",
                "-co COMPRESS=ZIP",
                "-co TFW=YES"
            };

            string argString = String.Join(" ", values);

            List<string> quotedInputs = inputFilePaths.Select(x => x.SurroundWithQuotes()).ToList();
            argString = argString + " " + String.Join(" ", quotedInputs);

            argString += " " + outputFilePath.SurroundWithQuotes();

            return argString;
        }

        /// <summary>
        /// Yields color-relief "in.tif" "scale.txt" "out.png" -alpha; the -alpha flag makes gdaldem
        /// add an alpha channel, so the ramp's transparency survives.
        /// </summary>
        public static string TiffToPng(string tiffFilePath, string colourScalePath, string pngFilePath)
        {
            List<string> values = new List<string>()
            {
                tiffFilePath,
                colourScalePath,
                pngFilePath
            };

            string args = "color-relief " + String.Join(" ", values.Select(x => x.SurroundWithQuotes()));

            args = args + " -alpha";

            return args;
        }
    }
}
