namespace GarroDex.Server.ProbeManagement
{
    using System;

    /// <summary>
    /// Argument checks that throw the standard argument exceptions.
    /// </summary>
    internal static class Guard
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> if the specified object is 'null'
        /// </summary>
        public static void Null(this object value, string argumentName)
        {
            if (value == null) throw new ArgumentNullException(argumentName);
        }

        /// <summary>
        /// Throws if the specified string is 'null', empty or contains only whitespace characters
        /// </summary>
        public static void NullEmptyOrWhiteSpace(this string value, string argumentName)
        {
            // The null check runs first, so a null value raises ArgumentNullException rather than
            // ArgumentException.
            Null(value, argumentName);
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException($"Argument {argumentName} cannot be empty, or consists only of white-space characters.", argumentName);
        }
    }
}
