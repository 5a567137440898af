/*
 * Ensures the private task folder exists on the local scheduler and publishes it into the shared
 * TaskSchedulerFolder state, whose Root the definition runner and both cleaners use. The trigger
 * yields one TaskService per subscription, so the lookup-or-create runs once for it.
 */
using Velnonor.Logging;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.Logging;
using InTouch.TaskScheduling.Streams.Internal;
using Microsoft.Win32.TaskScheduler;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.TaskScheduling.Nanos;

/// <summary>
/// Makes sure the private VELNONOR folder exists under the scheduler root and stores it as the
/// shared folder state.
/// </summary>
internal class TaskSchedulerFolderCreator(ILogger logger) : TriggerNano<TaskService>
{
    private readonly ILogger _logger = logger;

    const string _velnonorTaskServicePrivateFolder = "VELNONOR";

    public override IObservable<Unit> Connect()
    {
        return Trigger
            .Select(taskService =>
            {
                var exists = taskService.RootFolder.EnumerateFolders().Any(folder => folder.Name == _velnonorTaskServicePrivateFolder);
                // Reuses a folder with the exact name when one is found and creates it otherwise,
                // so a restart picks up the existing folder rather than creating it again.
                var privateFolder = exists ? taskService.RootFolder.EnumerateFolders().Single(folder => folder.Name == _velnonorTaskServicePrivateFolder) : taskService.RootFolder.CreateFolder(_velnonorTaskServicePrivateFolder);
                LogFormatters.LogService(_logger, exists ? $"TaskScheduler Root folder already exists {privateFolder.Path}" : $"TaskScheduler Root folder created {privateFolder.Path}", nameof(TaskSchedulerFolderCreator));
                return privateFolder;
            })
            .Update<TaskFolder, TaskSchedulerFolder>(this, (folder, schedulerFolder) =>
            {
                // Stores the resolved folder as the state's Root, the folder that later tasks are
                // registered in and deleted from.
                schedulerFolder.Root = folder;
            });
    }

    protected override IObservable<TaskService> Trigger => Observable.Return(new TaskService());
}
