/*
 * Loads a UI helper's JSON launcher file into a generic wrapper whose metadata is mandatory and
 * whose helper-specific options deserialise as T. Read returns the object only once the file
 * parses, has metadata and names a known version.
 */
using GarviTor.Connect.Common;
using GarviTor.General.Extensions;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;
using System.ComponentModel;

namespace GarviTor.Connect.UIHelpers
{
    public class UIHelperLauncherFile<T>
    {
        [JsonProperty(PropertyName = "metadata", Required = Required.Always)]
        public UIHelperLauncherMetadata Metadata { get; set; }

        [JsonProperty(PropertyName = "options")]
        public T Options { get; set; } //Settings specific to the individual helper.
        /// <summary>
        /// An output file path.
        /// </summary>
        [JsonProperty(PropertyName = "outputFilePath")]
        public string OutputFilePath { get; set; }

        /// <summary>
        /// These are the known file versions; the metadata "version" string must equal one of these
        /// Description texts to be accepted.
        /// </summary>
        public enum FileVersion
        {
            [Description("1.0")] V1Point0 = 0
        }

        /// <summary>
        /// Reads JSON GarviTor UI helper launcher file.
        /// Gets settings of object type T.
        /// </summary>
        public static UIHelperLauncherFile<T> Read(string fileToRead,  out string errorMessage)
        {
            var metadataObj = JsonFileIO<UIHelperLauncherFile<T>>.ReadFromFile(fileToRead, "Connect UI helper", out errorMessage);
            // A reader error and a null result both end here, and errorMessage keeps the reader's
            // own text.
            if (!string.IsNullOrEmpty(errorMessage) || metadataObj == null)
                return null;

            if(metadataObj.Metadata == null)
            {
                errorMessage = "No metadata in the UI helper launcher file.";
                return null;
            }

            FileVersion fileVersion = default;
            // The version string is matched against the enum descriptions, so "1.0" maps to
            // V1Point0 and anything else, such as "1.1", fails.
            if (!metadataObj.Metadata.Version.EnumValueFromDescription(ref fileVersion))
            {
                errorMessage = "Could not recognise the file version: " + metadataObj.Metadata.Version + ".";
                return null;
            }
            return metadataObj;
        }

    }
}
