/*
 * Reads a JSON object with Id, Name and Features fields into a LicenseProduct through its
 * constructor. A JSON null token yields null, a JsonReaderException is logged at debug level and
 * also yields null, and writing always throws.
 */
using System;
using System.Collections.Generic;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velnonor.Licensing.Persistence.Converters
{
    internal class LicenseProductConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // This converter is only for the LicenseProduct
            return typeof(LicenseProduct).Equals(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            try
            {
                // get whole json object first
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                // Loading the whole object first lets the fields be picked out by key in any
                // order.
                var jo = JObject.Load(reader);
                var id = jo["Id"].Value<int>();
                var name = jo["Name"].Value<string>();
                // The features list goes through the same serializer, so any converters registered
                // on it also apply here.
                var features = serializer.Deserialize<List<LicenseFeature>>(jo["Features"].CreateReader());

                return new LicenseProduct(id, name, features);
            }
            catch (JsonReaderException ex)
            {
                Log.For(this).Here(ex).Debug(ex, "Error converting database string to Product");
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Only reading is supported; serializing through this converter throws.
            throw new NotSupportedException();
        }
    }
}
