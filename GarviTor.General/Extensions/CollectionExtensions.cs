/*
 * Computes the differences between neighbouring values lazily, while the input is enumerated; an
 * empty or single-value input yields nothing.
 */
using System.Collections.Generic;

namespace GarviTor.General.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The differences between neighbouring values (one fewer than the input).
        /// </summary>
        public static IEnumerable<double> Diff(this IEnumerable<double> values)
        {
            bool first = true;
            double previous = 0;
            foreach (var value in values)
            {
                if (!first)
                {
                    // For 1, 4, 9 this yields 4 − 1 = 3, then 9 − 4 = 5.
                    yield return value - previous;
                }
                previous = value;
                first = false;
            }
        }
    }
}
