using System;
using System.Reactive.Disposables;

namespace VELNONOR.Rx.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Adds the subscription to the composite, so it ends when the composite is disposed.
        /// </summary>
        public static T AddToDisposables<T>(this T disposable, CompositeDisposable disposables)
            where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }
    }
}
