using System;
using System.Reactive.Linq;

namespace Files.Sdk.Flow.Nanos
{
    public static class ObservablesExtensions
    {
        /// <summary>
        /// Splits a stream into items that match the predicate and items that do not, keeping order
        /// within each half.
        /// </summary>
        public static (IObservable<T> matches, IObservable<T> notMatches) Partition<T>(
            this IObservable<T> source,
            Func<T, bool> partitioner)
        {
            // Publish with RefCount lets both halves share one subscription to the source.
            var sources = source.GroupBy(partitioner).Publish().RefCount();
            var matches = sources.Where(g => g.Key).Merge();
            var notMatches = sources.Where(g => !g.Key).Merge();
            return (matches, notMatches);
        }
    }
}
