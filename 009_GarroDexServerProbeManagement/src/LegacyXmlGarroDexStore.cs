/*
 * Reads and writes a GarroDex as a legacy XML probe file named after its id inside a fixed
 * directory. The file system is reached only through three swappable delegates. Loading yields
 * null when the file is missing, blank or has no ProbeFile element. Storing wraps the probe data
 * in a ProbeFile root and rewrites empty-element spacing before saving.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace GarroDex.Server.ProbeManagement
{
    internal sealed class LegacyXmlGarroDexStore : IStorage<GarroDex>
    {
        private readonly string _directoryName;

        /// <summary>
        /// These default to the System.IO.File methods but can be reassigned to redirect all file
        /// access made by Load and Store.
        /// </summary>
        public Func<string, bool> Exists { get; set; } = File.Exists;
        public Func<string, string> ReadAllText { get; set; } = File.ReadAllText;
        public Action<string, string> WriteAllText { get; set; } = File.WriteAllText;

        public LegacyXmlGarroDexStore(string directoryName)
        {
            Guard.NullEmptyOrWhiteSpace(directoryName, nameof(directoryName));

            _directoryName = directoryName;
        }

        public GarroDex Load(string id, Action<GarroDex> callback = null)
        {
            Guard.NullEmptyOrWhiteSpace(id, nameof(id));

            var file = GetFilePath(id);
            // A missing file is treated the same as an empty one, and both make Load return null.
            var xml = Exists(file) ? ReadAllText(file) : string.Empty;
            
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            using (var reader = new XmlTextReader(new StringReader(xml)))
            {
                if (!reader.ReadToNextSibling("ProbeFile"))
                {
                    return null;
                }

                // The GarroDex is created with the requested id and then filled by its own ReadXml
                // from the current reader position.
                var arm = new GarroDex(id);
                ((IXmlSerializable)arm).ReadXml(reader);

                return arm;
            }
        }

        public void Store(string id, GarroDex value)
        {
            Guard.NullEmptyOrWhiteSpace(id, nameof(id));
            Guard.Null(value, nameof(value));

            var sb = new StringBuilder();
            // The writer must be disposed before sb is read so that all output has been flushed
            // into the builder.
            using (var writer = new XmlTextWriter(new StringWriter(sb)))
            {
                writer.WriteStartElement("ProbeFile");
                ((IXmlSerializable)value).WriteXml(writer);
                writer.WriteEndElement();
            }

            // The legacy probe files write empty elements as `<element/>` (without a space)
            // and the app needs this format to load the data, so post process the resulting XML string.
            WriteAllText(GetFilePath(id), sb.ToString().Replace(" />", "/>"));
        }

        public string GetFilePath(string id)
        {
            // The file name is the id followed by a fixed suffix; for example, id "arm1" in
            // directory D gives D/arm1Probes6.1.xml.
            return Path.Combine(_directoryName, string.Concat(id, "Probes6.1.xml"));
        }
    }
}
