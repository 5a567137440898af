using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Utilities.Collections
{
    public static class CollectionUtilities
    {
        /// <summary>
        /// The most elements a List or array can hold.
        /// </summary>
        public const long MaximumPointsInAList = 0x7FFFFFC7;

        /// <summary>
        /// True for a null collection or one with no elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        /// <summary>
        /// start, start + step, ... up to and including end (within a small tolerance).
        /// </summary>
        public static IEnumerable<double> Range(double start, double end, double step)
        {
            if (step <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(step), "The step must be positive.");
            }

            long count = (long)Math.Floor((end - start) / step + 1e-9) + 1;
            for (long i = 0; i < count; i++)
            {
                yield return start + i * step;
            }
        }
    }
}
