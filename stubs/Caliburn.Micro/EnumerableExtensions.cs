// Stand-in for Caliburn.Micro 3.x (not served): its Apply extension over sequences.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in turn.
        /// </summary>
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
