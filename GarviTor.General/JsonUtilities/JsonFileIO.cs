using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GarviTor.General.JsonUtilities
{
    /// <summary>
    /// Reads and writes one object of type T as a JSON file. Failures are reported through the
    /// error message (naming the file by its description), never thrown.
    /// </summary>
    public static class JsonFileIO<T> where T : class
    {
        /// <summary>
        /// The object read from the file, or null with the error message set.
        /// </summary>
        public static T ReadFromFile(string filePath, string fileDescription, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = $"No {fileDescription} file path was given.";
                return null;
            }

            if (!File.Exists(filePath))
            {
                errorMessage = $"The {fileDescription} file '{filePath}' does not exist.";
                return null;
            }

            try
            {
                T contents = JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
                if (contents == null)
                {
                    errorMessage = $"The {fileDescription} file '{filePath}' holds no data.";
                }
                return contents;
            }
            catch (Exception ex)
            {
                errorMessage = $"Failed to read the {fileDescription} file '{filePath}': {ex.Message}";
                return null;
            }
        }

        public static bool WriteToFile(string filePath, T contents, string fileDescription, out string errorMessage)
        {
            return WriteToFile(filePath, contents, fileDescription, null, out errorMessage);
        }

        /// <summary>
        /// Writes the object as indented JSON, through the given converters, creating the folder
        /// if needed.
        /// </summary>
        public static bool WriteToFile(string filePath, T contents, string fileDescription, IList<JsonConverter> converters, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = $"No {fileDescription} file path was given.";
                return false;
            }

            try
            {
                var settings = new JsonSerializerSettings { Formatting = Formatting.Indented };
                if (converters != null)
                {
                    settings.Converters = converters;
                }

                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.WriteAllText(filePath, JsonConvert.SerializeObject(contents, settings));
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"Failed to write the {fileDescription} file '{filePath}': {ex.Message}";
                return false;
            }
        }
    }
}
