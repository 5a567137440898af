/*
 * Watches each run request until its registered task is ready, then runs it, or gives up after a
 * fixed time. Each request gets its own polling sequence, shared by two branches. The ready branch
 * runs the task and notifies a TaskSchedulerRun. The timeout branch records a
 * RunRequestTimeoutError in SchedulingErrors. Whichever branch emits first cancels the shared stop
 * token, which ends the polling.
 */
using Velnonor.Logging;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.Logging;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using Microsoft.Win32.TaskScheduler;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.TaskScheduling.Nanos;

internal class TaskSchedulerRunRequestsObserver(ILogger logger) : EventListenerNano<TaskSchedulerRunRequest>
{
    private readonly ILogger _logger = logger;

    public override IObservable<Unit> Connect()
    {
        // Merging the per-request observables lets several requests be polled at the same time.
        return Observable.Merge(Listen.Select(Do));
    }

    private IObservable<Unit> Do(TaskSchedulerRunRequest runRequest)
    {
        var stop = new CancellationTokenSource();

        // Reads the task state immediately and then every 250 ms, for at most CheckAttempts ticks.
        // Publish makes both branches observe the same polls instead of starting two timers.
        var check = Observable
            .Timer(TimeSpan.Zero, SchedulingCheckInterval)
            .TakeWhile(_ => !stop.IsCancellationRequested)
            .Take(CheckAttempts)
            .Select(attempt => (Attempts: attempt + 1, runRequest.Task.State))
            .Publish();

        var ready = check
            .Where(check => check.State == TaskState.Ready && !stop.IsCancellationRequested)
            .Do(_ => LogFormatters.LogService(_logger, $"Task run request ready for execution {runRequest.Id}", nameof(TaskSchedulerRunRequestsObserver)))
            .FirstAsync()
            .Select(_ => runRequest.Task.Run([runRequest.Args]))
            .Do(_ => LogFormatters.LogService(_logger, $"Task run triggered {runRequest.Id}", nameof(TaskSchedulerRunRequestsObserver)))
            .Notify(this, run => new TaskSchedulerRun(runRequest.Id, runRequest.Task, run, runRequest.Program, runRequest.Timeout));

        // With 40 attempts the last poll is tick index 39, about 9.75 s after start. That is when
        // the timeout fires if the task never reached Ready.
        var timeout = check
                .Where(check => check.Attempts == CheckAttempts && !stop.IsCancellationRequested)
                .Do(_ => LogFormatters.LogService(_logger, $"Task run timeout {runRequest.Id}", nameof(TaskSchedulerRunRequestsObserver)))
                .FirstAsync()
                .Select(_ => (runRequest.Id, new RunRequestTimeoutError(runRequest.ShortFormat)))
                .Update<(Guid, RunRequestTimeoutError), SchedulingErrors>(this, (runRequestTimeout, errors) => errors.Values.Add(runRequestTimeout.Item1, runRequestTimeout.Item2));

        var observable = Observable
            .Merge(ready, timeout)
            .Take(1)
            .Do(_ =>
            {
                stop.Cancel();
                LogFormatters.LogService(_logger, $"Task run request cancelled {runRequest.Id}", nameof(TaskSchedulerRunRequestsObserver));
            });

        check.Connect();

        return observable;
    }

    private static TimeSpan SchedulingTimeout => TimeSpan.FromSeconds(10);

    private static TimeSpan SchedulingCheckInterval => TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// The ceiling of 10000 ms / 250 ms gives 40 polls.
    /// </summary>
    private static int CheckAttempts => (int)Math.Ceiling(SchedulingTimeout.TotalMilliseconds / SchedulingCheckInterval.TotalMilliseconds);
}
