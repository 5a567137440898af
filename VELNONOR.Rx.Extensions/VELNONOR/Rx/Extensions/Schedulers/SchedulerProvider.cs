using System.Reactive.Concurrency;

namespace VELNONOR.Rx.Extensions.Schedulers
{
    /// <summary>
    /// Schedulers for work on the UI thread and in the background.
    /// </summary>
    public interface ISchedulerProvider
    {
        IScheduler MainThread { get; }

        IScheduler Background { get; }
    }

    public class SchedulerProvider : ISchedulerProvider
    {
        public SchedulerProvider(IScheduler mainThread)
        {
            MainThread = mainThread;
        }

        public IScheduler MainThread { get; }

        public IScheduler Background => TaskPoolScheduler.Default;
    }
}
