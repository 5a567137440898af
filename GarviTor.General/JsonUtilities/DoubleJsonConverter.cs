/*
 * Writes double and nullable double values through Newtonsoft.Json, rounded to the number of
 * decimal places given at construction. Because CanRead is false, the serializer reads these
 * values with its own handling, so ReadJson is never reached.
 */
using System;
using Newtonsoft.Json;

namespace GarviTor.General.JsonUtilities
{
    /// <summary>
    /// Writes doubles rounded to a fixed number of decimal places; reads them as usual.
    /// </summary>
    public class DoubleJsonConverter : JsonConverter
    {
        private readonly int m_DecimalPlaces;

        public DoubleJsonConverter(int decimalPlaces)
        {
            m_DecimalPlaces = decimalPlaces;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(double) || objectType == typeof(double?);
        }

        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Math.Round with its default midpoint rule rounds halves to even. With 2 places,
            // 1.23456 is written as 1.23.
            writer.WriteValue(Math.Round((double)value, m_DecimalPlaces));
        }
    }
}
