using System.Collections.Generic;
using GarviTor.Connect.Viewer;
using GarviTor.General.FileHandling;
using Newtonsoft.Json;

namespace GarviTor.Vision
{

    /// <summary> Used for serialization of a list of image paths and times. </summary>
    public class ImagePathAndTime
    {
        /// <summary> Gets the extension for image path and time files. </summary>
        /// <value> The path and time file extension. </value>
        [JsonIgnore]
        public static string PathAndTimeFileExtension { get; } = FileTypeUtilities.JsonFileExtension;

        /// <summary> Gets the time the image was captured, in seconds. </summary>
        /// <value> The time. </value>
        [JsonProperty(PropertyName = "time")]
        public double Time { get; }

        /// <summary> Gets or sets the full path to the specified file. </summary>
        /// <value> The full pathname of the file. </value>
        [JsonProperty(PropertyName = "filePath")]
        public string FilePath { get; set; }

        /// <summary> Gets or sets the type of the image. </summary>
        /// <value> The type of the image. </value>
        [JsonProperty(PropertyName = "imageType")]
        public ConnectImagePoseFile.ImageType ImageType { get; set; }

        /// <summary> Initializes a new instance of the <see cref="ImagePathAndTime"/> class. </summary>
        /// <param name="time">     The time. </param>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <param name="imageType"> The <see cref="ConnectImagePoseFile.ImageType"/>.</param>
        public ImagePathAndTime(double time, string filePath, ConnectImagePoseFile.ImageType imageType = ConnectImagePoseFile.ImageType.NORMAL)
        {
            // Time has only a getter, so a JSON reader can set it only through this constructor,
            // whose parameter names match the property names case-insensitively.
            Time = time;
            FilePath = filePath;
            ImageType = imageType;
        }

        /// <summary> Writes an image path and time file. </summary>
        /// <param name="filePath">          Full pathname of the file. </param>
        /// <param name="imagePathsAndTimes"> The image paths and times. </param>
        /// <param name="errorMessage">      Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool WriteToFile(
            string                 filePath,
            List<ImagePathAndTime> imagePathsAndTimes,
            out string             errorMessage)
        {
            // Both checks come before any file access, so a bad call never creates a folder or an
            // empty file.
            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No image path and time output file specified.";
                return false;
            }

            // An empty list is refused rather than written as "[]", so every file this method
            // writes holds at least one entry.
            if (imagePathsAndTimes == null || imagePathsAndTimes.Count < 1)
            {
                errorMessage = "No image path and time information to write to file.";
                return false;
            }

            try
            {
                // GetDirectoryName returns an empty string for a bare file name, which
                // CreateDirectory rejects; that exception is caught below and reported as a write
                // failure.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));

                // CreateText overwrites an existing file, so any earlier list at this path is
                // replaced, not appended to.
                using (var sw = System.IO.File.CreateText(filePath))
                {
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };

                    serializer.Serialize(sw, imagePathsAndTimes);
                }
            }
            catch (System.Exception e)
            {
                // Any IO or serialization failure is turned into a message, so callers only need
                // to check the return value.
                errorMessage = $"Error attempting to write image path and time file: {e.Message}";
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary> Reads image paths and times from a file. </summary>
        /// <param name="filePath">               Full pathname of the file. </param>
        /// <param name="imagePathsAndTimes"> [out] The image paths and times. </param>
        /// <param name="errorMessage">           [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool ReadFromFile(
            string                  filePath,
            out List<ImagePathAndTime> imagePathsAndTimes,
            out string              errorMessage)
        {
            // Set first so the out value is defined on every return path, including the early
            // failure.
            imagePathsAndTimes = null;

            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No image path and time file specified.";
                return false;
            }

            try
            {
                using (var sr = new System.IO.StreamReader(filePath))
                {
                    // Formatting only affects output, so it has no effect when reading.
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };

                    // A file holding just "null" deserializes to null and still returns true, so
                    // callers should check the list as well as the result.
                    imagePathsAndTimes = (List<ImagePathAndTime>)serializer.Deserialize(sr, typeof(List<ImagePathAndTime>));
                }
            }
            catch (System.Exception e)
            {
                // A missing file, an unreadable file and bad JSON all end up here with the same
                // kind of message.
                errorMessage = $"Error attempting to read image path and time file: {e.Message}";
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
