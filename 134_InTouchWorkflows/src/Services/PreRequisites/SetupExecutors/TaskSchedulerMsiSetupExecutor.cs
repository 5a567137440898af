/*
 * Installs an MSI prerequisite by asking, through MediatR, for msiexec to be scheduled as a task
 * under the built-in administrator with a four-minute timeout. The install is skipped when the
 * registry check reports the product present. Otherwise the task's reported code is mapped through
 * the shared exit-code rules.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Velnonor.Logging;
using MediatR;
using InTouch.Domain;
using InTouch.FilesManagement.Services.Registry;
using InTouch.Workflows.Services.PreRequisites.Installer;
using InTouch.TaskScheduling;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;


namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

internal class TaskSchedulerMsiSetupExecutor : SetupExecutorBase
{
    private readonly IMediator _mediatR;

    public override SetupType Type => SetupType.TaskSchedulerMsi;
    private TimeSpan timeout => TimeSpan.FromMinutes(4);
    
    public TaskSchedulerMsiSetupExecutor(IMediator mediatR, IRegistryManager registryManager, ILogger logger)
        : base(registryManager, logger)
    {
        _mediatR = mediatR;
    }
    
    public override async Task<PreRequisiteResult> Execute(ManifestPreRequisiteFile prerequisite)
    {
        if (!CanBeExecuted(prerequisite))
        {
            Logger.LogService($"{prerequisite.FileName} already installed", GetType().Name);
            return PreRequisiteResult.Installed;
        }

        var hashedInstaller = new FileInfo(InTouchEnvironment.LegacyFilePathAtRepository(prerequisite.FileHash));
        var msiExec = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe"));
        // The installer path is wrapped in quotes so msiexec reads it as one argument even if it
        // contains spaces; manifest args are formatted with the current UI culture.
        var msiArgs = $"/i \"{hashedInstaller}\" {prerequisite.ArgsFormattedWithCulture(CultureInfo.CurrentUICulture)}";

        Logger.LogService($"Installing {prerequisite.FileName}", GetType().Name);
        
        var (schedulerResult, taskExeResult) = await _mediatR.Send(new ScheduleTaskAsBuiltInAdminCommand(msiExec, msiArgs, timeout));
        // A task that never ran yields FailedToExecuteBySystem instead of going through the
        // exit-code mapping.
        if (schedulerResult == TaskSchedulerResult.TaskNotExecuted)
        {
            return PreRequisiteResult.FailedToExecuteBySystem;
        }

        return GetPreRequisiteResultFromTaskExecutionResult(taskExeResult, prerequisite);
    }
}
