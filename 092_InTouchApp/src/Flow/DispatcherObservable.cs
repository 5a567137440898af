/*
 * Moves Rx notifications onto a WPF dispatcher: the extension rejects a null source, takes the
 * dispatcher of DispatcherScheduler.Current, and hands Rx's Synchronization.ObserveOn a
 * DispatcherSynchronizationContext built on it.
 */
using System;

using GDPR.Ux.Schedules;

using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace InTouch.App.Flow;

static class DispatcherObservable 
{
  public static IObservable<TSource> ObserveOnDispatcher<TSource>(this IObservable<TSource> source)
  {
    if (source == null) 
      throw new ArgumentNullException("source");
    
    // Current is read when this method runs, not when the result is subscribed.
    return ObserveOn_<TSource>(source, GDPR.Ux.Schedules.DispatcherScheduler.Current.Dispatcher);
  }
  static IObservable<TSource> ObserveOn_<TSource>(IObservable<TSource> source, Dispatcher dispatcher)
  {
    return System.Reactive.Concurrency.Synchronization.ObserveOn(source, new DispatcherSynchronizationContext(dispatcher));
  }
}
