using System;

namespace VELNONOR.Utils
{
    /// <summary>
    /// Argument checks used at the start of constructors and public methods.
    /// </summary>
    public static class ArgumentGuard
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the value is null.
        /// </summary>
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the value is null and
        /// <see cref="ArgumentException"/> when it is empty.
        /// </summary>
        public static void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName)
        {
            ArgumentNotNull(argumentValue, argumentName);

            if (argumentValue.Length == 0)
            {
                throw new ArgumentException("The value can not be empty.", argumentName);
            }
        }
    }
}
