using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace GDPR.Ux.Schedules
{
    /// <summary>
    /// Runs scheduled work on a WPF dispatcher; <see cref="Current"/> is the dispatcher of the calling thread.
    /// </summary>
    public class DispatcherScheduler : LocalScheduler
    {
        public static DispatcherScheduler Current => new(System.Windows.Threading.Dispatcher.CurrentDispatcher);

        public Dispatcher Dispatcher { get; }

        public DispatcherScheduler(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            var delay = Scheduler.Normalize(dueTime);

            if (delay == TimeSpan.Zero)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (!result.IsDisposed) result.Disposable = action(this, state);
                });
                return result;
            }

            var timer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher) { Interval = delay };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                if (!result.IsDisposed) result.Disposable = action(this, state);
            };
            timer.Start();
            return new CompositeDisposable(result, Disposable.Create(timer.Stop));
        }
    }
}
