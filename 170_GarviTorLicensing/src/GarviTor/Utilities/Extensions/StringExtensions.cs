using System;

namespace GarviTor.Utilities.Extensions
{
    /// <summary>
    /// Extension helpers for strings; each method can be called on a null reference without
    /// throwing.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines whether this string is neither null nor empty
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static bool NotNullOrEmpty(this string text)
        {
            return !String.IsNullOrEmpty(text);
        }
    }
}
