/*
 * Serializes any object to the given file with a default Json.NET serializer, creating or
 * overwriting the file and closing it when done.
 */
using Newtonsoft.Json;
using System.IO;

namespace UtilitiesLib.JSON
{
    public static class JSONMethods
    {
        public static void QuickJSONWriter(string fullFilePath, object data)
        {
            using (StreamWriter file = File.CreateText(fullFilePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, data);
            }
        }
    }
}
