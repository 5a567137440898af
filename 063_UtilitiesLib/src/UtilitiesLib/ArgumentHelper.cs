using System;

namespace UtilitiesLib
{
    /// <summary>
    /// Both methods throw ArgumentNullException carrying the given parameter name; only IsNotNull
    /// hands the value back for use inline.
    /// </summary>
    public static class ArgumentHelper
    {
        /// <summary>
        /// Asserts that <paramref name="argument"/> is not null.
        /// </summary>
        /// <typeparam name="T">The type of the parameter.</typeparam>
        /// <param name="argument">The argument being tested.</param>
        /// <param name="name">The argument name.</param>
        /// <returns>The argument.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if <paramref name="argument"/> is null.
        /// </exception>
        public static T IsNotNull<T>(this T argument, string name)
        {
            // For a non-nullable value type T this comparison is always false, so value types
            // never throw.
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }

            return argument;
        }

        /// <summary>
        /// Asserts that <paramref name="argument"/> is not null.
        /// </summary>
        /// <typeparam name="T">The type of the parameter.</typeparam>
        /// <param name="argument">The argument being tested.</param>
        /// <param name="argumentName">The argument name.</param>
        public static void AssertIsNotNull<T>(T argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
