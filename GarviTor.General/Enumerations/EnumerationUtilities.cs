using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.General.Enumerations
{
    /// <summary>
    /// Option text and validation patterns built from enumeration member names, for command-line
    /// options that take one member by name.
    /// </summary>
    public static class EnumerationUtilities
    {
        /// <summary>
        /// The names joined as "A|B|C", for the help text.
        /// </summary>
        public static string NameOptionsText<T>(this IEnumerable<T> options) where T : struct, Enum
        {
            return string.Join("|", options.Select(x => x.ToString()));
        }

        public static string NameOptionsText<T>() where T : struct, Enum
        {
            return NameOptionsText(Enum.GetValues<T>());
        }

        /// <summary>
        /// A pattern matching exactly one of the names, in any letter case.
        /// </summary>
        public static string NameRegex<T>(this IEnumerable<T> options) where T : struct, Enum
        {
            return "^(?i)(" + string.Join("|", options.Select(x => System.Text.RegularExpressions.Regex.Escape(x.ToString()))) + ")$";
        }

        public static string NameRegex<T>() where T : struct, Enum
        {
            return NameRegex(Enum.GetValues<T>());
        }
    }
}
