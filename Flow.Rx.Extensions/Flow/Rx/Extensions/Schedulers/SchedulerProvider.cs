using System.Reactive.Concurrency;

namespace Flow.Rx.Extensions.Schedulers
{
    /// <summary>
    /// The schedulers a nano moves work onto; injected so that tests can swap them.
    /// </summary>
    public interface ISchedulerProvider
    {
        IScheduler ThreadPool { get; }
        IScheduler CurrentThread { get; }
        IScheduler Immediate { get; }
    }

    public class SchedulerProvider : ISchedulerProvider
    {
        public IScheduler ThreadPool => ThreadPoolScheduler.Instance;
        public IScheduler CurrentThread => CurrentThreadScheduler.Instance;
        public IScheduler Immediate => ImmediateScheduler.Instance;
    }
}
