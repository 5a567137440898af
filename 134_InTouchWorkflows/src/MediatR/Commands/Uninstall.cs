/*
 * Uninstalls every installed version of an app after first reverting its staging records. The
 * handler loads the installed-version manifests and compensates any current or pending staging
 * through staging machines. Then, for each version, it stops the version's Windows service if it
 * has one, refuses while a process still runs from the app's installation or repository folder,
 * and compensates an installation machine from ScheduledToUninstall. The first failure returns its
 * exit code, and any exception becomes Failed.
 */
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.FilesManagement.Services.Monitor;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Extensions;
using InTouch.Workflows.Services.WindowsService;
using InTouch.Workflows.StateMachine;
using Velnonor.Logging;
using MediatR;

namespace InTouch.Workflows.MediatR.Commands;

public class Uninstall
{
    /// <summary>
    /// The command's manifest holds only the app name and full version; the handler loads the full
    /// manifests of the installed versions itself.
    /// </summary>
    public class Command : AppWorkflowCommand
    {
        public Command(string app, string version, Guid parentId, CancellationTokenSource cancellationTokenSource) : base(
            new Manifest
            {
                Name = app,
                FullVersionName = version
            },
            OperationContext.Uninstall, parentId, cancellationTokenSource
        )
        {
        }
    }

    public class CommandHandler(
        IApplicationRepository _applicationRepository, IStageRepository _stageRepository, ILogger _logger, IStateMachineFactory _stateMachineFactory,
        IRunningProcessesCheckerInFolder _folderProcessCheckerRunning, IWindowsServiceConfiguratorFactory _windowsServiceConfiguratorFactory)
        : ICommandHandler<Command, OperationResult>
    {
        public async Task<OperationResult> Handle(Command command, CancellationToken cancellationToken)
        {
            try
            {
                ICollection<Manifest> installedVersionsManifest = _applicationRepository.GetManifestWithOutFilesAndChannelForInstalledVersions(command.Payload.Manifest.Name, command.Payload.Manifest.FullVersionName);

                // Staging is reverted before anything is uninstalled. If reverting fails, no
                // version is uninstalled and the exit code from the failed staging state is
                // returned.
                if(!TryUnstageApp(command, installedVersionsManifest, out OperationExitCodeEnum operationExitCodeEnum))
                {
                    return new OperationResult(operationExitCodeEnum);
                }

                // Versions are handled in collection order and the loop stops at the first
                // failure, so earlier versions may already be uninstalled when a later one fails.
                foreach(Manifest manifest in installedVersionsManifest)
                {
                    WorkflowPayload workflowPayload = new(manifest, command.Payload.Context, command.Payload.Id, command.Payload.Cancellation, command.Payload.CheckLatestRelated);

                    // Only service-type manifests get a stop attempt. A failed stop ends the whole
                    // uninstall with FailedToStopWindowsService before any process check runs.
                    if(_windowsServiceConfiguratorFactory.IsWindowsServiceType(manifest.Type))
                    {
                        IWindowsServiceConfigurator? configurator = _windowsServiceConfiguratorFactory
                            .GetConfigurator(manifest.Type);

                        bool stopSuccess = configurator.StopService(manifest.Name, manifest.Properties);

                        if(stopSuccess)
                        {
                            _logger.LogService("Windows service stopped successfully for " + manifest.Name + ".", nameof(Uninstall));
                        }
                        else
                        {
                            _logger.LogService("Failed to stop windows service for " + manifest.Name + ".", nameof(Uninstall));
                            return new OperationResult(OperationExitCodeEnum.FailedToStopWindowsService);
                        }
                    }

                    // The executable paths of the app's Windows services are passed as exclusions,
                    // so those executables do not make the app look like it is running.
                    ICollection<string> appExclusionList = _applicationRepository.GetExecutablePathsForWindowsServices(command.Payload.Manifest.Name);
                    // Any stops at the first true result, so the repository folder is checked only
                    // when the installation folder check finds nothing. Both checks use the
                    // command's app name, not the loop's manifest.
                    if(new Func<string, ICollection<string>, bool>[]
                       {
                           CheckIfAppIsRunningWhenStartedFromAppInstallationFolder,
                           CheckIfAppIsRunningWhenStartedFromAppRepositoryFolder
                       }
                       .Any(checkFunc => checkFunc.Invoke(command.Payload.Manifest.Name, appExclusionList)))
                    {
                        return new OperationResult(OperationExitCodeEnum.AppIsRunning);
                    }

                    OperationResult executeUninstallResult = await ExecuteUninstall(workflowPayload);
                    if(executeUninstallResult.ExitCode != OperationExitCodeEnum.Success)
                    {
                        return executeUninstallResult;
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception from any step, including unstaging, is logged with the app name and
                // reported only as Failed.
                _logger.LogServiceError("Unexpected failure of " + command.Payload.Manifest.Name + " uninstall", nameof(Uninstall), ex);
                return new OperationResult(OperationExitCodeEnum.Failed);
            }

            return new OperationResult(OperationExitCodeEnum.Success);
        }

        /// <summary>
        /// Reverts the current staged record first and the pending one second. The &amp;&amp; skips
        /// the second when the first fails, and the out value stays Success unless a revert fails.
        /// </summary>
        private bool TryUnstageApp(Command command, ICollection<Manifest> installedVersionsManifest, out OperationExitCodeEnum operationExitCodeEnum)
        {
            (StagingResume? currentStagedVersionToRevert, StagingResume? pendingStageVersionToRevert) = _stageRepository.GetStagingRecordsToRevert(command.Payload.Manifest.Name);

            operationExitCodeEnum = OperationExitCodeEnum.Success;

            return TryUnstageAppVersion(command, installedVersionsManifest, ref operationExitCodeEnum, currentStagedVersionToRevert) &&
                   TryUnstageAppVersion(command, installedVersionsManifest, ref operationExitCodeEnum, pendingStageVersionToRevert);
        }
        
        /// <summary>
        /// Returns true when there is nothing to revert: either no record, or no installed version
        /// whose version matches the record. Only a failed staging machine returns false and sets
        /// the exit code.
        /// </summary>
        private bool TryUnstageAppVersion(Command command, IEnumerable<Manifest> installedVersionsManifest, ref OperationExitCodeEnum operationExitCodeEnum, StagingResume? stagingRecordToDelete)
        {
            if(stagingRecordToDelete == null)
            {
                return true;
            }

            Manifest? manifestToUnstage = installedVersionsManifest.FirstOrDefault(manifest => manifest.FullVersionName == stagingRecordToDelete.Version);
            if(manifestToUnstage == null)
            {
                return true;
            }

            // Installed manifests are loaded without a channel, so the record's channel is copied
            // in. This changes the manifest inside the shared collection, so the later uninstall
            // loop sees the channel as well.
            manifestToUnstage.Channel = stagingRecordToDelete.Channel;

            WorkflowPayload workflowPayload = new(manifestToUnstage, command.Payload.Context, command.Payload.Id, command.Payload.Cancellation, command.Payload.CheckLatestRelated);

            // A method with a ref parameter cannot be async, so the staging task is waited on with
            // Result, which blocks the calling thread.
            StateMachineExecutionResult<StageStatus> result = ExecuteUnstageFrom(workflowPayload, stagingRecordToDelete.Status).Result;

            if (result.IsSuccess)
            {
                return true;
            }

            _logger.LogServiceError($"Failure of {command.Payload.Manifest.Name} {command.Payload.Manifest.FullVersionName} unstaging on {result.StoppedOn.State}", nameof(Uninstall));
            // The staging state where the machine stopped becomes the exit code that Handle
            // returns.
            operationExitCodeEnum = result.StoppedOn.State.ToOperationExitCodeEnum();
            return false;
        }

        private async Task<StateMachineExecutionResult<StageStatus>> ExecuteUnstageFrom(WorkflowPayload workflowPayload, StageStatus status)
        {
            // Builds a staging machine that starts at the record's status and compensates it to
            // completion under the payload's cancellation token.
            return await _stateMachineFactory.CreateStagingMachine(workflowPayload, status, true).CompensateUntilCompletion(workflowPayload.Cancellation.Token);
        }

        private async Task<OperationResult> ExecuteUninstall(WorkflowPayload payload)
        {
            // The uninstall machine runs with CancellationToken.None, so a cancel request cannot
            // stop it midway, unlike the unstaging step.
            StateMachineExecutionResult<InstallationStatus> result = await _stateMachineFactory
                .CreateInstallationMachine(payload, InstallationStatus.ScheduledToUninstall, true)
                .CompensateUntilCompletion(CancellationToken.None);
            if(result.IsSuccess)
            {
                return new OperationResult(OperationExitCodeEnum.Success);
            }

            // On failure, the installation state where the machine stopped becomes the exit code,
            // and the loop in Handle returns it at once.
            _logger.LogServiceError($"Failure during {payload.Manifest.Name} {payload.Manifest.FullVersionName} uninstall on {result.StoppedOn.State}", nameof(Uninstall));
            return new OperationResult(result.StoppedOn.State.ToOperationExitCodeEnum());
        }

        private bool CheckIfAppIsRunningWhenStartedFromAppInstallationFolder(string app, ICollection<string> exclusions)
        {
            // When the app's uninstall status is MultipleVersionsAppNeedFirewallRules, this check
            // reports not running, which leaves only the repository-folder check to decide.
            if(_applicationRepository.CanUninstallApp(app).status == UninstallStatus.MultipleVersionsAppNeedFirewallRules)
            {
                return false;
            }

            string appFolderPath = InTouchEnvironment.AppInstallationFolder(app);
            return _folderProcessCheckerRunning.IsAnyProcessRunning(appFolderPath, exclusions);
        }
        /// <summary>
        /// Looks for processes started from the app's repository folder, with the same exclusions.
        /// </summary>
        private bool CheckIfAppIsRunningWhenStartedFromAppRepositoryFolder(string app, ICollection<string> exclusions)
        {
            string appRepositoryFolderPath = InTouchEnvironment.AppRepositoryFolder(app);
            return _folderProcessCheckerRunning.IsAnyProcessRunning(appRepositoryFolderPath, exclusions);
        }
    }
}
