/*
 * Writes image poses to a CSV text file with a header row and one row per image.
 * WriteFileWithAngleConversion pulls the position and angles out of each PoseData, negates pitch
 * and remaps heading through FlipHeading, then passes the columns to WriteCSVFile. WriteCSVFile
 * checks the arrays and writes the file. Both report failure by returning false with errorMessage
 * set, but only the wrapper catches exceptions.
 */
using GarviTor.Spatial.DataStructures;
using System;
using System.IO;
using System.Linq;

namespace GarviTor.TerraUtilities
{
    public static class TerraImagePoseFile
    {
        /// <summary>
        /// Column order here must match the order of the interpolated row in WriteCSVFile, where
        /// heading comes before roll and pitch.
        /// </summary>
        public static string HeaderLine => "Image, Time, X, Y, Z, Heading, Roll, Pitch";

        public static bool WriteFileWithAngleConversion(string filePath, string[] imageFilePaths, double[] imageTimes, System.Collections.Generic.IEnumerable<PoseData> imagePoses, out string errorMessage)
        {
            try
            {
                // The pose sequence is enumerated once per column, and the arrays line up by index
                // with imageFilePaths and imageTimes.
                return WriteCSVFile(filePath, imageFilePaths, imageTimes, imagePoses.Select(x => x.X).ToArray(),
                    imagePoses.Select(x => x.Y).ToArray(), imagePoses.Select(x => x.Z).ToArray(),
                    imagePoses.Select(x => x.Roll.Value).ToArray(), imagePoses.Select(x => -x.Pitch.Value).ToArray(),
                    imagePoses.Select(x => FlipHeading(x.Heading.Value)).ToArray(),
                    out errorMessage);
            }
            catch (Exception ex)
            {
                // This catches exceptions from reading the poses as well as from writing the file.
                errorMessage = $"Exception thrown trying to write Orbit file: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// The result is 90 minus heading, with 360 subtracted when that would exceed 180. For
        /// example, -135 gives 225, which becomes -135, and 0 gives 90.
        /// </summary>
        private static double FlipHeading(double heading)
        {
            if (heading <= -90 && heading >= -180)
            {
                heading = -270 - heading;
            }
            else
            {
                heading = 90 - heading;
            }

            return heading;
        }

        public static bool WriteCSVFile(string filePath, string[] imageFilePaths, double[] imageTimes, double[] imageX,
            double[] imageY, double[] imageZ, double[] imageRoll, double[] imagePitch, double[] imageHeading, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No output file specified.";
                return false;
            }

            if (imageFilePaths == null || imageFilePaths.Length < 1)
            {
                errorMessage = "No images to write to output file.";
                return false;
            }

            int numImages = imageFilePaths.Length;
            // Each array must be non-null and exactly as long as imageFilePaths, so every row
            // index is valid.
            if (imageTimes == null || imageTimes.Length != numImages ||
                imageX == null || imageX.Length != numImages ||
                imageY == null || imageY.Length != numImages ||
                imageZ == null || imageZ.Length != numImages ||
                imageRoll == null || imageRoll.Length != numImages ||
                imagePitch == null || imagePitch.Length != numImages ||
                imageHeading == null || imageHeading.Length != numImages)
            {
                errorMessage = $"Invalid data array size when trying to write output file.";
                return false;
            }

            // CreateText creates the file, or overwrites it if it already exists.
            using (StreamWriter writer = File.CreateText(filePath))
            {
                writer.WriteLine(HeaderLine);
                for (int i = 0; i < numImages; i++)
                {
                    // Each value is written with four decimal places using the invariant culture.
                    // Image paths are written as they are, with no quoting, so a comma in a path
                    // adds a column.
                    writer.WriteLine(FormattableString.Invariant($"{imageFilePaths[i]},{imageTimes[i]:0.0000},{imageX[i]:0.0000},{imageY[i]:0.0000},{imageZ[i]:0.0000},{imageHeading[i]:0.0000},{imageRoll[i]:0.0000},{imagePitch[i]:0.0000}"));
                }
            }

            return true;
        }
    }
}
