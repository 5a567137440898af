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
            // Publish with RefCount(2) lets both halves share one subscription to the source, made
            // once both halves are subscribed, so neither misses the items of a cold source.
            var sources = source.GroupBy(partitioner).Publish().RefCount(2);
            var matches = sources.Where(g => g.Key).Merge();
            var notMatches = sources.Where(g => !g.Key).Merge();
            return (matches, notMatches);
        }
    }
}
