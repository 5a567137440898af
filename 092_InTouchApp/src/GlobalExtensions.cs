/*
 * Small helpers for disposal, sequences, semaphores and observables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using InTouch.App.Properties;

namespace InTouch.App
{
    internal static class GlobalExtensions
    {
        /// <summary>
        /// Returns the same instance so registration can be chained inside an expression.
        /// </summary>
        public static T DisposeOn<T>(this T disposable, CompositeDisposable composite)
            where T : IDisposable
        {
            composite.Add(disposable);
            return disposable;
        }

        /// <summary>
        /// Runs the action on each item at once, unlike Select, which stays deferred.
        /// </summary>
        public static void Do<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }

        /// <summary>
        /// A thin wrapper over Select, still evaluated lazily.
        /// </summary>
        public static IEnumerable<U> Map<T, U>(this IEnumerable<T> enumerable, Func<T, U> mapper)
        {
            return enumerable.Select(mapper);
        }

        /// <summary>
        /// Removes the item from the composite and then disposes it directly.
        /// </summary>
        public static void Dispose<T>(this CompositeDisposable composite, [NotNull] T disposable)
            where T : IDisposable
        {
            composite.Remove(disposable);
            disposable.Dispose();
        }

        /// <summary>
        /// Returns the items before the first match plus the match itself, or all items when
        /// nothing matches. For [1,2,3,4] with x == 3, TakeWhile gives [1,2], the count 2 is not 4,
        /// ElementAt(2) adds 3, and the result is [1,2,3].
        /// </summary>
        public static IEnumerable<T> TakeUntil<T>(this ICollection<T> enumerable, [NotNull] Predicate<T> predicate)
        {
            var result = enumerable.TakeWhile(item => !predicate(item)).ToList();
            if (result.Count == enumerable.Count)
            {
                return result;
            }

            var lastSatisfyingPredicate = enumerable.ElementAt(result.Count);

            return result.Concat(new[] { lastSatisfyingPredicate });
        }

        /// <summary>
        /// Release happens even if the action throws, so the semaphore keeps its free slots.
        /// </summary>
        public static void Within(this Semaphore semaphore, Action action)
        {
            semaphore.WaitOne();
            try
            {
                action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Same wait and release pattern as Within, but passes the function's result back.
        /// </summary>
        public static T Within<T>(this Semaphore semaphore, Func<T> func)
        {
            semaphore.WaitOne();
            try
            {
                return func();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Materialize lets the inspection see each OnNext, OnError and OnCompleted as a
        /// notification, and Dematerialize turns them back into an unchanged stream.
        /// </summary>
        public static IObservable<T> Inspect<T>(this IObservable<T> observable, Action<Notification<T>> inspection)
        {
            return observable.Materialize().Select(notification =>
            {
                inspection(notification);
                return notification;
            }).Dematerialize();
        }
    }
}
