/*
 * Runs an executable prerequisite directly as a scheduled task under the built-in administrator.
 * The request is sent through MediatR with a four-minute timeout, and only after the registry
 * check confirms the prerequisite is still needed.
 */
using System;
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

internal class TaskSchedulerSetupExecutor : SetupExecutorBase
{
    private readonly IMediator _mediatR;

    public override SetupType Type => SetupType.TaskScheduler;
    private TimeSpan timeout => TimeSpan.FromMinutes(4);

    public TaskSchedulerSetupExecutor(IMediator mediatR, IRegistryManager registryManager, ILogger logger)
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

        var executablePath = new FileInfo(InTouchEnvironment.LegacyFilePathAtRepository(prerequisite.FileHash));
        // Args are passed exactly as written in the manifest, without the culture formatting the
        // MSI executor applies.
        var args = prerequisite.Args;

        Logger.LogService($"Installing {prerequisite.FileName}", GetType().Name);

        var (schedulerResult, taskExeResult) = await _mediatR.Send(
            new ScheduleTaskAsBuiltInAdminCommand(executablePath, args, timeout));

        // When the scheduler did not run the task, FailedToExecuteBySystem is returned. Otherwise
        // the reported code goes through the acceptable and restart exit-code lists.
        if (schedulerResult == TaskSchedulerResult.TaskNotExecuted)
        {
            return PreRequisiteResult.FailedToExecuteBySystem;
        }

        return GetPreRequisiteResultFromTaskExecutionResult(taskExeResult, prerequisite);
    }
}
