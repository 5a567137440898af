/*
 * Reads and writes the entry list as an indented JSON array with Json.NET, holding the file open
 * only for the length of each call.
 */
using System.Collections.Generic;
using System.IO;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using Newtonsoft.Json;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository
{
    internal class JsonFileDeSerializer : IJsonFileDeSerializer
    {
        public JsonFileDeSerializer()
        {
            Serializer = new JsonSerializer { Formatting = Formatting.Indented };
        }

        internal JsonSerializer Serializer { get; }

        public IList<LogFolderInfo> DeserializeFromFile(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                // Exceptions from a missing or malformed file propagate to the caller; the
                // repository catches and logs them.
                return Serializer.Deserialize<IList<LogFolderInfo>>(new JsonTextReader(reader));
            }
        }

        public void SerializeToFile(string filePath, IList<LogFolderInfo> dbEntities)
        {
            // A StreamWriter opened on a path creates the file or truncates an existing one, so
            // each write replaces the whole list.
            using (var writer = new StreamWriter(filePath))
            {
                Serializer.Serialize(writer, dbEntities);
            }
        }
    }
}
