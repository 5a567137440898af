/*
 * Turns each scheduling definition event, paired with the shared task folder state, into either an
 * error or a run request. When the folder is not available, the definition is recorded in
 * SchedulingErrors under its id. Otherwise its task is registered in the folder and a
 * TaskSchedulerRunRequest is notified.
 */
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using Microsoft.Win32.TaskScheduler;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.TaskScheduling.Nanos;

internal class TaskSchedulerDefinitionRunner : EventListenerNano<TaskSchedulerDefinition>
{
    public override IObservable<Unit> Connect()
    {
        return this
            .ListenAndQuery<TaskSchedulerFolder>()
            .ConcatSelect(run =>
            {
                if (run.Item2.AlreadyAvailable is false)
                {
                    return Observable
                        .Return(new TaskSchedulerFolderNotAvailable(run.Item1.Id))
                        .Update(this, (TaskSchedulerFolderNotAvailable err, SchedulingErrors errors) => errors.Values.Add(err.Id, err));
                }

                return Observable.Return(run).Select(pair =>
                    {
                        var definition = pair.Item1;
                        // Registers the task under the folder root with ShortFormat as its name;
                        // the returned registered task is what the run request later polls and
                        // runs.
                        var task = pair.Item2.Root.RegisterTaskDefinition(definition.ShortFormat, definition.Task);
                        return new TaskSchedulerRunRequest(definition.Id, task, definition.Program, definition.Args, definition.Timeout, definition.CancellationToken);
                    })
                    .Notify(this, runRequest => runRequest);
            });
    }
}
