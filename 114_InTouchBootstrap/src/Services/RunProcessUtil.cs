/*
 * Launches an executable with the argument "--launch" through the Windows Task Scheduler, so that
 * it runs under the built-in Users group at the highest run level rather than under the calling
 * process. The caller gets or creates a private scheduler folder, builds the definition, registers
 * and starts the task under a fixed name, polls it for up to five seconds and then deletes the
 * registration. Any exception along the way is logged and reported as false.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;

namespace InTouch.Bootstrap.Services
{
    internal class RunProcessUtil
    {
        private const string _velnonorTaskServicePrivateFolder = "VELNONOR";
        private const string _velnonorTaskName = "InTouch Setup - Launch Client";

        /// <summary>
        /// Built from the well-known SID and translated to an account name, so the group resolves
        /// on Windows installs where its name is localized. Both properties are recomputed on every
        /// read.
        /// </summary>
        private static SecurityIdentifier BuiltinUsersSid => new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        private static IdentityReference BuiltInUsers => BuiltinUsersSid.Translate(typeof(NTAccount));

        internal static async Task<bool> RunAsDesktopUserWithTaskScheduler(string filename, ILogger logger)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                logger.Error("Can't run process, filename is empty");
                return false;
            }

            try
            {
                var folder = GetTaskFolder(logger);
                var definition = CreateDefinition(filename, logger);

                // Create a task and register it in the folder
                var running = folder.RegisterTaskDefinition(_velnonorTaskName, definition).Run();

                // The wait ends after 5000 ms even if the task is still running, and its result
                // code is discarded. True therefore means the task was registered, started and
                // removed, not that the launched program succeeded.
                await WaitForScheduledTaskToComplete(running, new CancellationTokenSource(5000).Token);

                // Passing false keeps DeleteTask from throwing if the task is already gone.
                folder.DeleteTask(_velnonorTaskName, false);

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e, "There was an error starting the task");
            }

            return false;
        }

        private static async Task<int> WaitForScheduledTaskToComplete(RunningTask running, CancellationToken cancellationToken = default)
        {
            try
            {
                running.Refresh();
                // Polls every 200 ms. Cancellation returns -1, either through this check or
                // through Task.Delay throwing OperationCanceledException.
                while (running.State == TaskState.Running)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return -1;
                    }
                    await System.Threading.Tasks.Task.Delay(200, cancellationToken);
                    running.Refresh();
                }
            }
            // Seems that the running tasks or setup ends with this exception
            catch (InvalidOperationException)
            {
            }
            catch (OperationCanceledException)
            {
                return -1;
            }
            // Reached when the task leaves the Running state or when InvalidOperationException was
            // caught.
            return running.LastTaskResult;
        }

        private static TaskFolder GetTaskFolder(ILogger logger)
        {
            var service = new TaskService();
            var existFolder = service.RootFolder.EnumerateFolders().Any(folder => folder.Name == _velnonorTaskServicePrivateFolder);
            // Reuses the folder if a root subfolder with this name exists, and creates it
            // otherwise.
            var folder = existFolder
                ? service.RootFolder.EnumerateFolders().Single(folder => folder.Name == _velnonorTaskServicePrivateFolder)
                : service.RootFolder.CreateFolder(_velnonorTaskServicePrivateFolder);
            logger.Debug(existFolder ? "TaskScheduler Root folder already exists " + folder.Path : "TaskScheduler Root folder created " + folder.Path);
            return folder;
        }

        /// <summary>
        ///     Cria a definição da tarefa que vai ser ativada
        /// </summary>
        /// <param name="path">Path do caminho do processo a ser ativada</param>
        /// <returns></returns>
        private static TaskDefinition CreateDefinition(string path, ILogger logger)
        {
            var taskService = new TaskService();
            var definition = taskService.NewTask();
            var workingDir = System.IO.Path.GetDirectoryName(path);
            definition.RegistrationInfo.Description = "InTouch App deferred execution";
            definition.Actions.Add(new ExecAction(path, "--launch", workingDir));
            // The principal is the whole Users group rather than a single account.
            definition.Principal.GroupId = $"{BuiltInUsers}";
            definition.Principal.RunLevel = TaskRunLevel.Highest;
            // Lets the task start while the machine runs on battery power.
            definition.Settings.DisallowStartIfOnBatteries = false;
            return definition;
        }
    }
}
