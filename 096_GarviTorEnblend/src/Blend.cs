/*
 * Builds one enblend command line from a list of image paths and an output path, then passes it to
 * RunEnblend.Run and returns that call's success and error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Utilities.Collections;

namespace GarviTor.Enblend
{
    public static class Blend
    {
        private static string s_MaskErrorBlock = "--parameter=black-alpha-mask-check-isolated-points-threshold=2147483647";

        public static bool BlendImages(List<String> imageFilePaths, String outputFile, Action<string> reporter, out String errorMessage)
        {

            // Inputs that fail the IsNullOrEmpty check return false before enblend is started.
            if (imageFilePaths.IsNullOrEmpty())
            {
                errorMessage = "No input images specified for blending.";
                return false;
            }

            // Each path is wrapped in double quotes so a path with spaces stays one argument: a
            // b.tif and c.tif become "a b.tif" "c.tif".
            String inputFileString = string.Join(" ", imageFilePaths.Select(x => $"\"{x}\""));

            // The fixed parameter comes first, then --output with the quoted target, then the
            // inputs in list order.
            String combinedStringForEnblendCall = s_MaskErrorBlock + " --output \"" + outputFile + "\" " + inputFileString;

            Boolean isSuccessful = RunEnblend.Run(combinedStringForEnblendCall, reporter, out errorMessage);

            if (!isSuccessful)
            {
                return false;
            }

            errorMessage = "";
            return true;

        }  
    }
}
