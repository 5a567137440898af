/*
 * Writes a list of camera images, with their capture times and poses, to an XML file declared with
 * a "Camera" document type. The shorter overload calls the full one with no floor names. The full
 * overload checks its inputs, builds the whole document in memory and then saves it. It reports
 * problems through a false return and an error message instead of throwing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GarviTor.General.Extensions;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.DrawUtilites
{
    public class DrawImagePoseFile
    {
        /// <summary>
        /// Four decimal places, so a coordinate of 1.23456 is written as "1.2346".
        /// </summary>
        const string s_TransformFormat = "0.0000";
        /// <summary>
        /// Times keep six decimal places, so 12.5 is written as "12.500000".
        /// </summary>
        const string s_TimeFormat = "0.000000";

        public static bool WriteFile(string outputFilePath, string cameraName, string cameraType, string[] imageFilePaths, double[] imageTimes, PoseData[] imagePoses, out string errorMessage)
        {
            return WriteFile(outputFilePath, cameraName, cameraType, imageFilePaths, imageTimes, imagePoses, null, out errorMessage);
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, setting errorMessage and returning
        /// false; errorMessage stays empty on success.
        /// </summary>
        public static bool WriteFile(string outputFilePath, string cameraName, string cameraType, string[] imageFilePaths, double[] imageTimes, PoseData[] imagePoses, string[] imageFloorNames, out string errorMessage)
        {
            errorMessage = "";

            if (string.IsNullOrEmpty(outputFilePath))
            {
                errorMessage = "No Draw output file specified.";
                return false;
            }
            if (imageFilePaths == null || imageFilePaths.Length < 1)
            {
                errorMessage = "No images to write to Draw output file.";
                return false;
            }

            int imageCount = imageFilePaths.Length;
            // The times and poses arrays must match the number of image paths exactly; floor names
            // are optional but must match too when given.
            if (imagePoses == null || imagePoses.Length != imageCount || imageTimes == null || imageTimes.Length != imageCount ||
                (imageFloorNames != null && imageFloorNames.Length != imageCount))
            {
                errorMessage = "Invalid data array size when trying to write Draw output file.";
                return false;
            }

            // Build XDocument
            try
            {
                var xdoc = new XDocument(
                    new XDocumentType("Camera", "", "", null),
                    new XElement("Camera",
                        new XAttribute("scanPositions", imageCount),
                        new XAttribute("version", 1),
                        new XElement("CameraInfo",
                            new XElement("Name", cameraName),
                            new XElement("Type", cameraType)),
                        new XElement("CameraTrajectory",
                            imagePoses.Select((x, i) => 
                            {
                                var el = new XElement("ImageFrame",
                                    new XElement("Name", "Image" + (i + 1)),
                                    new XElement("Translation",
                                        x.X.ToString(s_TransformFormat, CultureInfo.InvariantCulture) + " " +
                                        x.Y.ToString(s_TransformFormat, CultureInfo.InvariantCulture) + " " +
                                        x.Z.ToString(s_TransformFormat, CultureInfo.InvariantCulture) + " "),
                                    // Don't need orientation components for now
                                    new XElement("Rotation",
                                        x.Heading.Value.ToString(s_TransformFormat, CultureInfo.InvariantCulture)),
                                    new XElement("Timestamp",
                                        imageTimes[i].ToString(s_TimeFormat, CultureInfo.InvariantCulture)),
                                    new XElement("Path", StringExtensions.UniversalRelativePathFrom(imageFilePaths[i], outputFilePath)));
                                // The cluster attribute is only added when floor names were
                                // passed.
                                if (imageFloorNames != null)
                                {
                                    el.Add(new XAttribute("cluster", imageFloorNames[i]));
                                }
                                return el;
                            }
                        )
                        )
                    )
                );

                // Saving happens only after the whole tree is built, so an exception while
                // building means this call never writes the file.
                xdoc.Save(outputFilePath);
            }
            catch (Exception e)
            {
                // Any exception, whether from building the elements or from saving, is turned into
                // a false return with its message appended.
                errorMessage = "Error attempting to write Draw output file: " + e.Message;
                return false;
            }

            return true;
        }
    }
}
