/*
 * Deletes scheduler tasks tied to recorded scheduling errors. The errors and the shared folder
 * state are read together. Every task on the local scheduler whose name contains an error id's
 * text is collected, and each is then deleted from the private folder root.
 */
using Flow.Reactive.Services;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using Microsoft.Win32.TaskScheduler;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.TaskScheduling.Nanos;

internal class TaskSchedulerErrorsCleaner : QueryNano<SchedulingErrors>
{
    public override IObservable<Unit> Connect()
    {
        return this
            .QueryWithQuery<TaskSchedulerFolder>()
            .Select(query =>
            {
                var errors = query.Item1;
                var folder = query.Item2;
                var ids = errors.Values.Keys;
                var taskService = new TaskService();
                var taskNames = taskService.AllTasks.Select(task => task.Name).Where(name => ids.Any(id => name.Contains($"{id}"))).ToList();
                return (taskService, taskNames, folder);
            })
            .Select(cleanup => (cleanup.folder, cleanup.taskService.AllTasks.Where(task => cleanup.taskNames.Any(taskName => task.Name == taskName))))
            .PerformAction(cleanup => cleanup.Item2.ToList().ForEach(task => cleanup.Item1.Root.DeleteTask(task.Name, true)));
    }
}
