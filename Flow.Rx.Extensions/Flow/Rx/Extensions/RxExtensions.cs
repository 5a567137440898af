using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Flow.Rx.Extensions
{
    /// <summary>
    /// Operators the flow users chain on observables: projections to inner observables with a chosen
    /// flattening, and registration into a composite disposable.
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
