using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Enumeration members named by their [Description] text.
    /// </summary>
    public static class EnumerationExtensions
    {
        /// <summary>
        /// The member's description, or an empty string when it has none.
        /// </summary>
        public static string Description(this Enum theEnum)
        {
            var field = theEnum.GetType().GetField(theEnum.ToString());
            if (field == null)
            {
                return string.Empty;
            }

            var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute?.Description ?? string.Empty;
        }

        /// <summary>
        /// Sets the member whose description (or, for a member without one, whose name) is the
        /// text. The value is left unchanged and false returned when none matches.
        /// </summary>
        public static bool EnumValueFromDescription<T>(this string description, ref T enumValue)
        {
            var enumType = typeof(T);
            if (!enumType.IsEnum)
                throw new ArgumentException("Argument is of an incorrect type", nameof(enumValue));

            foreach (var field in enumType.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if ((attribute != null && attribute.Description == description) || (attribute == null && field.Name == description))
                {
                    enumValue = (T)field.GetValue(null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The options joined as "a|b|c", for the help text.
        /// </summary>
        public static string OptionsText(this IEnumerable<string> options)
        {
            return string.Join("|", options);
        }

        /// <summary>
        /// A pattern matching exactly one of the options.
        /// </summary>
        public static string OptionsRegex(this IEnumerable<string> options)
        {
            return "^(" + string.Join("|", options.Select(System.Text.RegularExpressions.Regex.Escape)) + ")$";
        }
    }
}
