/*
 * Base metadata that Newtonsoft.Json writes into this program's files. It holds a format and
 * version, an optional name and description, the creation time in whole Unix seconds, and a Source
 * block that reads the entry assembly's file name and product version each time it is serialised.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GarviTor.General.Extensions;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;

namespace GarviTor.Connect.Common
{
    public class JsonMetadata
    {
        /// <summary>
        /// Required.Always makes deserialisation throw when "format" or "version" is missing or
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "format", Required = Required.Always)]
        public string Format { get; set; }

        [JsonProperty(PropertyName = "version", Required = Required.Always)]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "createdTime")]
        public int CreatedTime { get; set; }

        [JsonProperty(PropertyName = "source")]
        public Source Source { get; set; }

        //Base constructor for all metadata. Sets a timestamp and source.
        public JsonMetadata(string format, string version, string name, string description)
        {
            Format = format;
            Version = version;
            Name = name;
            Description = description;

            // The int cast drops any fraction of a second from the extension's result.
            CreatedTime = (int) (DateTime.Now.ToUnixSeconds());
            Source = new Source();
        }
    }

    public class Source
    {
        /// <summary>
        /// This value is recomputed on every read and never cached; CodeBase is a URI, and
        /// GetFileName keeps only its last segment.
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public string Product => Path.GetFileName(Assembly.GetEntryAssembly().CodeBase);

        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
    }
}
