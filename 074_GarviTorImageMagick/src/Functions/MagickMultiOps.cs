/*
 * Turns one image into two files. ImageMagick rotates the image a quarter turn, splits it into top
 * and bottom halves, and writes both halves through a %d filename template. The two output paths
 * are built with the same naming helper, with %d replaced by 1 for forward and 0 for rearward, so
 * callers get the paths without checking the folder. This command runs without a reporter.
 */
using System.IO;
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick.Functions
{
    public class MagickMultiOps
    {
        public static bool Insta360ToVision(string inputFile, string outputFolder, out string forwardOutputFilePath, out string rearwardOutputFilePath, out string errorMessage)
        {
            var outputFileTemplate = CreateOutputFileTemplate(outputFolder, inputFile);
            // These paths are only computed here and are not checked for existence after the run.
            forwardOutputFilePath = CreateOutputFileTemplateOrName(outputFolder, inputFile, "1");
            rearwardOutputFilePath = CreateOutputFileTemplateOrName(outputFolder, inputFile, "0");

            // -rotate -90 :  turn the image a quarter turn anticlockwise
            // -crop 1x2@ :  split into two
            // +repage :  removes the page offsets left by the split
            return RunImageMagick.Run($"{inputFile.SurroundWithQuotes()} -rotate -90 -crop 1x2@ +repage {outputFileTemplate.SurroundWithQuotes()}", out errorMessage);
        }

        private static string CreateOutputFileTemplate(string folderPath, string inputFile)
        {
            return CreateOutputFileTemplateOrName(folderPath, inputFile, "%d");
        }

        private static string CreateOutputFileTemplateOrName(string folderPath, string inputFile, string cropSuffix)
        {
            // For folder out, input pano.jpg and suffix 1, this gives out/panoCrop1.jpg. With
            // suffix %d, ImageMagick fills in each half's index.
            return Path.Combine(folderPath, Path.GetFileNameWithoutExtension(inputFile) + "Crop" + cropSuffix + Path.GetExtension(inputFile));
        }
    }
}
