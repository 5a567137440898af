/*
 * Reads XML attributes as typed values: the Get methods throw when the attribute is missing or
 * won't convert, while the TryGet methods check presence first, catch any failure and report it as
 * false, leaving the ref value unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Utilities.Enumerations;

namespace UtilitiesLib.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The value goes through the convert delegate, or through Convert.ChangeType with the
        /// invariant culture when no delegate is given, and Single throws unless the attribute occurs exactly once.
        /// </summary>
        public static T GetAttributeAs<T>(this XElement element, string attributeName, Func<string, T> convert)
        {
            // An element cannot carry two attributes with the same name, so Single fails only when
            // the attribute is absent.
            var text = element.Attributes(attributeName).Single().Value;
            return convert != null ? convert(text) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public static T GetAttributeAsEnum<T>(this XElement element, string attributeName) where T : struct,  IComparable, IConvertible, IFormattable
        {
            var type = typeof(T);

            if (!type.IsEnum)
                throw new Exception("Generic type must be an enumeration to parse");

            var description = element.Attributes(attributeName).Single().Value;

            try
            {
                // Enum.Parse matches member names with case, numeric text and comma-separated flag
                // names; when it throws, the text is looked up in EnumMap<T>.Instance, and if that
                // misses too the original exception is rethrown.
                return (T)Enum.Parse(type, description);
            }
            catch
            {
                if (EnumMap<T>.Instance.TryGetValue(description, out T value))
                {
                    return value;
                }

                throw;
            }
        }

        public static bool TryGetAttributeAs<T>(this XElement element, string attributeName, Func<string, T> convert, ref T value)
        {
            // Checking presence up front means only conversion failures reach the catch.
            if (element.Attribute(attributeName) == null)
                return false;

            try
            {
                value = element.GetAttributeAs(attributeName, convert);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool TryGetAttributeAsString(this XElement element, string attributeName, ref string value)
        {
            var attrib = element.Attribute(attributeName);

            if (attrib == null)
                return false;

            // An attribute present with an empty value still returns true with an empty string.
            value = attrib.Value;
            return true;
        }

        public static bool TryGetAttributeAsEnum<T>(this XElement element, string attributeName, ref T value) where T : struct, IComparable, IConvertible, IFormattable
        {
            if (element.Attribute(attributeName) == null)
                return false;

            try
            {
                value = element.GetAttributeAsEnum<T>(attributeName);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
