using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Flow.Rx.Extensions
{
    /// <summary>
    /// Operators the flow users chain on observables: projections to inner observables with a chosen
    /// flattening, fork-join of two sources and registration into a composite disposable.
    /// </summary>
    public static class RxExtensions
    {
        /// <summary>
        /// Projects each value to an observable and runs them one after the other, in order.
        /// </summary>
        public static IObservable<TResult> ConcatSelect<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector) =>
            source.Select(selector).Concat();

        /// <summary>
        /// Projects each value to an observable and runs them all at once.
        /// </summary>
        public static IObservable<TResult> MergeSelect<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector) =>
            source.Select(selector).Merge();

        /// <summary>
        /// Projects each value to an observable; a new value drops the previous inner observable.
        /// </summary>
        public static IObservable<TResult> SwitchSelect<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector) =>
            source.Select(selector).Switch();

        /// <summary>
        /// Waits for both sources to complete and combines their last values.
        /// </summary>
        public static IObservable<TResult> ForkJoin<TFirst, TSecond, TResult>(this IObservable<TFirst> first, IObservable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector) =>
            first.LastAsync().Zip(second.LastAsync(), resultSelector);

        /// <summary>
        /// Adds the item to the composite when it is disposable (a subscription, a property) and
        /// returns it, so it can end a chain.
        /// </summary>
        public static T AddToDisposables<T>(this T item, CompositeDisposable disposables)
        {
            if (item is IDisposable disposable)
            {
                disposables.Add(disposable);
            }

            return item;
        }
    }
}
