using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.OrbitUtilities
{
    /// <summary>
    /// An Orbit image CSV file has the following structure:
    ///   Id
    ///   Image path
    ///   Time
    ///   X position
    ///   Y position
    ///   Z position
    ///   Heading
    ///   Roll
    ///   Pitch
    ///   Camera
    ///   Quality
    ///   Line
    ///   Color
    ///   Accuracy XYZ
    /// </summary>
    public static class OrbitImagePoseFile
    {
        /// <summary>
        /// The first header line in an Orbit image CSV file.
        /// </summary>
        public static string HeaderLine
        {
            get
            {
                return "Id, Image, Time, X, Y, Z, Heading, Roll, Pitch, Camera, Quality, Line, Color, AccuracyXyz";
            }
        }

        /// <summary>
        /// Write an Orbit image CSV file using a collection of pose data for an image sequence
        /// (converting angles into Orbit's differing angular frame).
        /// </summary>
        /// <param name="filePath">Full file path</param>
        /// <param name="imageFilePaths">Array of image file paths.</param>
        /// <param name="imageTimes">Image capture times (seconds).</param>
        /// <param name="imagePoses">Image pose data.</param>
        /// <param name="errorMessage">Returned with a description of any error encountered.</param>
        /// <returns>true if successful, false if not</returns>
        public static bool WriteFileWithAngleConversion(
            string filePath,
            string[] imageFilePaths,
            double[] imageTimes,
            System.Collections.Generic.IEnumerable<PoseData> imagePoses,
            out string errorMessage)
        {
            try
            {
                // The pitch sign is negated and the heading is flipped to match the viewer's angle
                // frame, while roll passes through unchanged. The pose sequence is enumerated once
                // per column, so it has to give the same items in the same order every time. Each
                // Value read needs the angle to be present.
                return WriteCSVFile(
                    filePath,
                    imageFilePaths,
                    imageTimes,
                    imagePoses.Select(x => x.X).ToArray(),
                    imagePoses.Select(x => x.Y).ToArray(),
                    imagePoses.Select(x => x.Z).ToArray(),
                    imagePoses.Select(x => x.Roll.Value).ToArray(),
                    imagePoses.Select(x => -x.Pitch.Value).ToArray(),
                    imagePoses.Select(x => FlipHeading(x.Heading.Value)).ToArray(),
                    out errorMessage);
            }
            catch (Exception ex)
            {
                // A missing angle, a null pose sequence or a file system error ends up here as a
                // message instead of being thrown.
                errorMessage = "Exception thrown trying to write Orbit file: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Maps a heading into the viewer's convention by reflecting it about 90 degrees, so the
        /// direction of rotation reverses and the zero moves a quarter turn. Inputs from -90 to
        /// -180 take a separate branch so that their results stay in the same range as the others.
        /// For example, 0 becomes 90, 45 becomes 45, 180 becomes -90 and -135 becomes -135.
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

        /// <summary>
        /// Write an Orbit image CSV file using arrays of image data
        /// (angular convention is the same as the input pose data set).
        /// </summary>
        /// <param name="filePath">Full file path</param>
        /// <param name="imageFilePaths">Array of image file paths.</param>
        /// <param name="imageTimes">Array of image times.</param>
        /// <param name="imageX">Array of image X coordinates.</param>
        /// <param name="imageY">Array of image Y coordinates.</param>
        /// <param name="imageZ">Array of image Z coordinates.</param>
        /// <param name="imageRoll">Array of image roll angles.</param>
        /// <param name="imagePitch">Array of image pitch angles.</param>
        /// <param name="imageHeading">Array of image heading angles.</param>
        /// <param name="errorMessage">Returned with a description of any error encountered.</param>
        /// <returns>TRUE if successful, FALSE if not</returns>
        public static bool WriteCSVFile(
            string filePath, 
            string[] imageFilePaths,
            double[] imageTimes,
            double[] imageX,
            double[] imageY,
            double[] imageZ,
            double[] imageRoll,
            double[] imagePitch,
            double[] imageHeading,
            out string errorMessage)
        {
            // Set before the early returns because it is an out parameter. Success leaves it
            // empty.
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
            // Every array must match the path count one for one, so the rows line up by index. A
            // null or mismatched array fails here before any file is created.
            if (imageTimes == null ||
                imageTimes.Length != numImages ||
                imageX == null ||
                imageX.Length != numImages ||
                imageY == null ||
                imageY.Length != numImages ||
                imageZ == null ||
                imageZ.Length != numImages ||
                imageRoll == null ||
                imageRoll.Length != numImages ||
                imagePitch == null ||
                imagePitch.Length != numImages ||
                imageHeading == null ||
                imageHeading.Length != numImages)
            {
                errorMessage = "Invalid data array size when trying to write output file.";
                return false;
            }

            // Creates the file or overwrites an existing one. This happens only after every check
            // has passed, so a rejected call leaves the file untouched.
            using (StreamWriter writer = File.CreateText(filePath))
            {
                // Columns are written in the header's order, heading before roll and pitch, which
                // differs from the order of this method's parameters.
                writer.WriteLine(HeaderLine);
                for (int imageIndex = 0; imageIndex < numImages; imageIndex++)
                {
                    // The invariant culture keeps the decimal point a '.' regardless of the
                    // machine's locale. Otherwise a comma decimal separator would split fields in
                    // this comma-separated line. Ids are 1-based.
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "{0},{1},{2:0.0000},{3:0.0000},{4:0.0000},{5:0.0000},{6:0.0000},{7:0.0000},{8:0.0000},{9},{10},{11},{12},{13}",
                        imageIndex + 1,
                        imageFilePaths[imageIndex],
                        imageTimes[imageIndex],
                        imageX[imageIndex],
                        imageY[imageIndex],
                        imageZ[imageIndex],
                        imageHeading[imageIndex],
                        imageRoll[imageIndex],
                        imagePitch[imageIndex],
                        "0",
                        "1",
                        "0",
                        "C0;0;0;0;0;0",
                        "0.1"));
                }
            }

            return true;
        }
    }
}
