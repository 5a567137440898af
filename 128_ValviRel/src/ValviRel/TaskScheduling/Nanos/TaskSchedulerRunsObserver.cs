/*
 * Watches each scheduled task run, paired with OS information, until it reaches an outcome, and
 * records that outcome by run Id. A published timer polls the task's state every 100 ms for as
 * many attempts as the run's timeout allows. Those polls feed the success, failure and timeout
 * branches. A separate 10-second check looks for a task that never ran, or whose details could not
 * be loaded. The first result from any branch cancels a CancellationTokenSource that every branch
 * checks, so later results are filtered out. Successes go into SchedulingResults, and the error
 * types below go into SchedulingErrors.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Principal;
using Velnonor.Logging;
using Flow.Reactive.Services;
using InTouch.Logging;
using InTouch.OperatingSystem.Services.OSscanner;
using InTouch.OperatingSystem.Streams;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using Microsoft.Win32.TaskScheduler;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace InTouch.TaskScheduling.Nanos;

public class RunFailedError(int errorCode, string id, TimeSpan interval, long attempt) : SchedulingError
{
    public sealed override int Code { get; } = errorCode;
    /// <summary>
    /// Elapsed time is the attempt number times the poll interval, so attempt 5 at 100 ms reads as
    /// 00:00:00.5000000.
    /// </summary>
    public override string Reason { get; } = $"Run '{id}' failed after {TimeSpan.FromMilliseconds(attempt * interval.TotalMilliseconds)} with code {errorCode}";
}

public class RunTimeoutError(TaskSchedulerRun run) : SchedulingError
{
    public override int Code => -4004;
    public override string Reason { get; } = $"Run '{run.Id}' timed out after {run.Timeout}";
}

public class LoadTaskDetailError(Guid id) : SchedulingError
{
    public Guid Id { get; } = id;
    public override int Code => -4006;
    public override string Reason { get; } = $"Failed to load run data to check admin privileges '{id}'";
}

public class RunAdminError(Guid id, TimeSpan timeout, WinVersion osVersion) : SchedulingError
{
    /// <summary>
    /// Gives the LastTaskResult that marks a task as not run for this OS version; it serves both as
    /// this error's Code and as the value passed to CheckRunTasksNotRun.
    /// </summary>
    internal static int TaskNotRun(WinVersion version) => version == WinVersion.Xp
        ? 1
        : 267011;

    public override int Code { get; } = TaskNotRun(osVersion);
    public override string Reason { get; } = $"Run '{id}' timed out after {timeout} and scheduled task did not run, probably related to admin privileges";
}

internal class TaskSchedulerRunsObserver : Flow.Reactive.Services.EventListenerNano<TaskSchedulerRun>
{
    private static TimeSpan FinishCheckInterval => TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// Counts the polls that fit in the timeout, rounded up: 2500 ms gives 25 attempts and 2550 ms
    /// gives 26.
    /// </summary>
    private static Func<TimeSpan, int> CheckAttempts => (timeout) =>
        (int)Math.Ceiling(timeout.TotalMilliseconds / FinishCheckInterval.TotalMilliseconds);
    private readonly Velnonor.Logging.ILogger _logger;

    public TaskSchedulerRunsObserver(Velnonor.Logging.ILogger logger)
    {
        _logger = logger;
    }

    public override IObservable<Unit> Connect() => Observable.Merge(
        ListenAndQuery<OSInfo>()
            .Select((payload) =>
            {
                var (run, os) = payload;
                // Shared by every branch of this run and cancelled when the first result arrives,
                // so the other branches stop emitting and TakeWhile ends the polling.
                var stop = new CancellationTokenSource();
                var maxAttempts = CheckAttempts(run.Timeout);
                // Ticks 0, 1, 2… become attempt numbers 1..maxAttempts, each paired with the
                // current State; Publish lets all branches share one timer instead of each
                // starting its own.
                var checks = Observable
                    .Timer(TimeSpan.Zero, FinishCheckInterval)
                    .TakeWhile(_ => !stop.IsCancellationRequested)
                    .Take(maxAttempts)
                    .Trace((attempt) => $"attempt: {attempt} | state: {run.Request.State} | exitcode: {run.Request.LastTaskResult} | time: {run.Request.LastRunTime}", nameof(TaskSchedulerRunsObserver))
                    .Select((attempt) => ((long)attempt + 1, run.Request.State))
                    .Publish();

                // Accepts any run since local midnight, so a run from earlier today also counts.
                static bool CheckRegistrationTime(Task task) => task.LastRunTime >= DateTime.Today;
                // Only this exact LastTaskResult counts as a failed run; any other value of a
                // finished task counts as success.
                static bool CheckRunFailed(Task task) => task.LastTaskResult == -532462766;

                // Takes the first poll where the task is Ready and has run today, emits the
                // attempt, whether it failed and the run, then completes; both failure and
                // successResult build on it.
                var success = checks
                    .Where((check) => check.State == TaskState.Ready && CheckRegistrationTime(run.Instance) && !stop.IsCancellationRequested)
                    .Do((_) => _logger.LogService($"Task run finished {run.Id}", nameof(TaskSchedulerRunsObserver)))
                    .FirstAsync()
                    .Select((check) => (check.Item1, CheckRunFailed(run.Instance), run));

                var failure = success
                    .Where((finished) => finished.Item2 && !stop.IsCancellationRequested)
                    .Do((_) => _logger.LogService($"Task run failed {run.Id}", nameof(TaskSchedulerRunsObserver)));

                // Fires once after 10 seconds, whatever the poll count, to tell a run whose
                // details can't be read from one that never ran.
                var failedToLoadInfo = Observable
                    .Timer(TimeSpan.FromSeconds(10))
                    .Where(_ => !stop.IsCancellationRequested)
                    .Select((_) =>
                    {
                        try
                        {
                            return (run.Instance.LastTaskResult, run.Instance.LastRunTime, run.Request.GetLastRegistrationTime());
                        }
                        catch (Exception ex)
                        {
                            _logger.LogService($"Failed to load run data '{run.Id}' to check admin privileges: {ex.Message} ", nameof(TaskSchedulerRunsObserver));

                            // The default tuple is (0, default, default), which the next step
                            // reads as a load failure.
                            return default;
                        }
                    })
                    .SelectMany((info) =>
                    {
                        // All-default values, whether from the catch above or from data that
                        // really is empty, are recorded as LoadTaskDetailError.
                        if (info.Item1 == 0 && info.Item2 == default && info.Item3 == default)
                        {
                            return Observable
                                .Return(new LoadTaskDetailError(run.Id))
                                .Update(this, (LoadTaskDetailError err, SchedulingErrors errors) => errors.Values.Add(err.Id, err));
                        }

                        // Only a task judged not run is recorded as RunAdminError; otherwise this
                        // branch completes without a result and the polls decide the outcome.
                        return Observable
                            .Return(CheckRunTasksNotRun(info, RunAdminError.TaskNotRun(os.Version)))
                            .Do((notAdmin) => _logger.Debug($"Task {run.Id} {(notAdmin ? "does not have admin privileges" : "has admin privileges")}. LastTaskResult:{info.Item1} LastRunTime:{info.Item2:MM/dd/yy hh:mm:ss.fff zzz} LastRegistrationTime:{info.Item3:MM/dd/yy hh:mm:ss.fff zzz}"))
                            .Where((notAdmin) => notAdmin)
                            .Select((_) => (run.Id, new RunAdminError(run.Id, run.Timeout, os.Version)))
                            .Update(this, ((Guid, RunAdminError) runTimeout, SchedulingErrors errors) => errors.Values.Add(runTimeout.Item1, runTimeout.Item2));
                    });

                var successResult = success
                    .Where((finished) => !finished.Item2 && !stop.IsCancellationRequested)
                    .Do((_) => _logger.LogService($"Task run finished with success {run.Id}", nameof(TaskSchedulerRunsObserver)))
                    .Select((finished) => finished.run)
                    .Update(this, (TaskSchedulerRun run, SchedulingResults results) => results.Values.Add(run.Id, run.Instance.LastTaskResult));

                // Item1 is the attempt on which the task was seen finished, which gives the
                // elapsed time in the reason.
                var failedResult = failure
                    .Select((finished) => (finished.Item3.Id, new RunFailedError(finished.Item3.Instance.LastTaskResult, finished.Item3.ShortFormat, FinishCheckInterval, finished.Item1)))
                    .Update(this, ((Guid, RunFailedError) runFailed, SchedulingErrors errors) => errors.Values.Add(runFailed.Item1, runFailed.Item2));

                // Matches only the last allowed poll, because Take(maxAttempts) makes the final
                // attempt number equal maxAttempts.
                var timeoutResult = checks
                    .Where((check) => check.Item1 == maxAttempts && !stop.IsCancellationRequested)
                    .Do((_) => _logger.LogService($"Task run timeout {run.Id}", nameof(TaskSchedulerRunsObserver)))
                    .FirstAsync()
                    .Select((_) => (run.Id, new RunTimeoutError(run)))
                    .Update(this, ((Guid, RunTimeoutError) runTimeout, SchedulingErrors errors) => errors.Values.Add(runTimeout.Item1, runTimeout.Item2));

                var results = Observable.Merge(
                    successResult,
                    failedResult,
                    timeoutResult,
                    failedToLoadInfo
                );

                // Keeps only the first outcome from any branch; its side effect cancels stop, so
                // later results are dropped.
                var cancel = Observable
                    .Take(results, 1)
                    .Do((_) =>
                    {
                        stop.Cancel();
                        _logger.LogService($"Task run cancelled {run.Id}", nameof(TaskSchedulerRunsObserver));
                    });

                // Starts the shared timer; the published checks emit nothing until Connect is
                // called.
                checks.Connect();

                return cancel;
            })
    );
    /// <summary>
    /// True when the last result equals the not-run value and the last run is earlier than the
    /// latest registration; for example, registered at 10:00 and last run at 09:00 with that result
    /// means not run.
    /// </summary>
    internal static bool CheckRunTasksNotRun((int, DateTime, DateTime) taskSchedulerRun, int notRunValue) =>
        taskSchedulerRun.Item1 == notRunValue && taskSchedulerRun.Item2 < taskSchedulerRun.Item3;
}
