using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension methods for Generic IEnumerables.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Performs an action on each enumeration.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // This runs eagerly, unlike a LINQ operator, and enumerates source once.
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Combines two seperate lists into a list of tuple items.
        /// </summary>
        /// <returns>
        /// A list of values in these positions as a tuple.
        /// <br></br>(list[0].Item1, list[1].Item2)
        /// </returns>
        public static ParallelQuery<(T, T)> MergeLists<T>(this IEnumerable<T> firstList, IEnumerable<T> secondList)
        {
            // AsOrdered on both sides keeps items paired by position even though they run in
            // parallel. Zip stops at the end of the shorter sequence. The query is lazy and runs
            // only when it is enumerated.
            return firstList.AsParallel()
                            .AsOrdered()
                            .Zip(secondList.AsParallel()
                            .AsOrdered(), (x, y) => (x, y));
        }

        /// <summary>
        /// Converts the given enumerable to an ObservableCollection
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // The collection is filled once from source, so later changes to source are not
            // reflected in it.
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Based on the percentage given in parameter percentage, return a fraction of the IEnumerable's count.
        /// </summary>
        /// <typeparam name="T">The type to enumerate on.</typeparam>
        /// <param name="source">The enumerableto count.</param>
        /// <param name="percentage">The percentage to use.</param>
        /// <example>
        /// <code>
        /// var diskSize = 100;
        /// var diskfill = Enumerable.Range(0, diskSize);
        /// 
        /// diskSize.Dump(nameof(diskSize));
        /// diskfill.PercentageCount(5).Dump("5%");
        /// diskfill.PercentageCount(20).Dump("20%");
        /// diskfill.PercentageCount(100).Dump("100%");
        /// </code>
        /// </example>
        public static double PercentageCount<T>(this IEnumerable<T> source, double percentage) => source.Count() * 0.01 * percentage;

        /// <summary>
        /// Based on the percentage given in parameter percentage, return a fraction of the IEnumerable's count that is floored to an integer.
        /// </summary>
        /// <typeparam name="T">The type to enumerate on.</typeparam>
        /// <param name="source">The enumerableto count.</param>
        /// <param name="percentage">The percentage to use.</param>
        /// <example>
        /// <code>
        /// var diskSize = 100;
        /// var diskfill = Enumerable.Range(0, diskSize);
        /// 
        /// diskSize.Dump(nameof(diskSize));
        /// diskfill.PercentageCountFloored(5).Dump("5% Floored");
        /// diskfill.PercentageCountFloored(20).Dump("20% Floored");
        /// diskfill.PercentageCountFloored(100).Dump("100% Floored");
        /// </code>
        /// </example>
        public static int PercentageCountFloored<T>(this IEnumerable<T> source, double percentage) => (int)Math.Floor(source.PercentageCount(percentage));
    }
}
