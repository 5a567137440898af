using System;
using System.IO;
using System.Xml.Serialization;

namespace GarviTor.Utilities.FileHandling
{
    /// <summary>
    /// Options that are kept between runs in a last-used options file.
    /// </summary>
    public interface IParametersWithLastUsedFileBase
    {
        string LastUsedOptionsFilePath { get; }

        void StoreOptions();
    }

    /// <summary>
    /// Reads and writes the last-used options of type T as XML at the path T names.
    /// </summary>
    public static class ParametersWithLastUsedFile<T> where T : class, IParametersWithLastUsedFileBase, new()
    {
        /// <summary>
        /// The options stored last time, or the defaults when there are none or they cannot be read.
        /// </summary>
        public static T GetLastUsedOptions()
        {
            var defaults = new T();
            string filePath = defaults.LastUsedOptionsFilePath;

            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return new XmlSerializer(typeof(T)).Deserialize(stream) as T ?? defaults;
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable file is treated as no stored options.
            }

            return defaults;
        }

        /// <summary>
        /// Stores the options; false when they cannot be written.
        /// </summary>
        public static bool WriteOptionsFile(T options)
        {
            try
            {
                string filePath = options.LastUsedOptionsFilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                using (var stream = File.Create(filePath))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, options);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
