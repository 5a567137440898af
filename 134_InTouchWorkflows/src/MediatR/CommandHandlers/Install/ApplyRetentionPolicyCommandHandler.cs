/*
 * Removes older installed versions of an application after an install or repair. It asks the
 * application repository which versions of the manifest's application can be pruned, then handles
 * them one at a time. A version is skipped when a process is still running from its folder.
 * Otherwise its uninstall state machine is compensated until it completes. A failed uninstall is
 * logged as a warning and does not stop the loop, and a final log line reports how many versions
 * were removed out of how many were found.
 */
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.FilesManagement.Services.Monitor;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.StateMachine.Generated;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class ApplyRetentionPolicyCommandHandler 
    : TestableAsyncRequestHandler<InstallationStates.ApplyRetentionPolicy>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly ILogger _logger;
    private readonly IStateMachineFactory _stateMachineFactory;
    private readonly IRunningProcessesCheckerInFolder _folderProcessCheckerRunning;

    public ApplyRetentionPolicyCommandHandler(
        IApplicationRepository applicationRepository,
        ILogger logger,
        IStateMachineFactory stateMachineFactory,
        IRunningProcessesCheckerInFolder folderProcessCheckerRunning)
    {
        _applicationRepository = applicationRepository;
        _logger = logger;
        _stateMachineFactory = stateMachineFactory;
        _folderProcessCheckerRunning = folderProcessCheckerRunning;
    }
    
    protected override async Task Handle(
        InstallationStates.ApplyRetentionPolicy payload, 
        CancellationToken cancellationToken)
    {
        // Only Install and Repair contexts prune. Any other context logs the context it saw and
        // returns without touching the repository.
        if (payload.Payload.Context != OperationContext.Install && payload.Payload.Context != OperationContext.Repair)
        {
            LogFormatters.LogService(_logger, $"Retention Policy is not executed in this context {payload.Payload.Context}", nameof(ApplyRetentionPolicyCommandHandler));
            return;
        }

        // The prune list is looked up by application name only, so every version it returns
        // belongs to the application being installed.
        var versionsToPruneManifest = _applicationRepository.GetVersionsToPrune(payload.Manifest.Name);

        if (!versionsToPruneManifest.Any())
        {
            LogFormatters.LogService(_logger, "No versions detected to prune for " + payload.Manifest.Name, nameof(ApplyRetentionPolicyCommandHandler));
            return;
        }
        
        LogFormatters.LogService(_logger, $"Detected {versionsToPruneManifest.Count} versions to prune for {payload.Manifest.Name}: {string.Join(",", versionsToPruneManifest.Select(v => v.FullVersionName))}", nameof(ApplyRetentionPolicyCommandHandler));

        int versionsPrunedWithSuccess = 0;
        foreach (var versionToPruneManifest in versionsToPruneManifest)
        {
            // Each pruned version gets its own Uninstall payload, which reuses the current
            // workflow's id and cancellation so the uninstall is tied to this run.
            var uninstallPayload = new WorkflowPayload(versionToPruneManifest, OperationContext.Uninstall, payload.Payload.Id, payload.Payload.Cancellation, false);
            var versionAppFolder = InTouch.Conventions.InTouchEnvironment.AppVersionRepositoryFolder(versionToPruneManifest.Name, versionToPruneManifest.FullVersionName);
            // An empty exclusion array means any running process inside that version folder blocks
            // pruning. A skipped version is not counted as pruned.
            if (_folderProcessCheckerRunning.IsAnyProcessRunning(versionAppFolder, Array.Empty<string>()))
            {
                LogFormatters.LogService(_logger, "Skipped to prune version " + versionToPruneManifest.FullVersionName + " for " + payload.Manifest.Name, nameof(ApplyRetentionPolicyCommandHandler));
                continue;
            }
            
            var uninstalled = await ExecuteUninstall(uninstallPayload);
            if (!uninstalled)
            {
                LogFormatters.LogServiceWarn(_logger, "Failed to prune version " + versionToPruneManifest.FullVersionName + " for " + payload.Manifest.Name, nameof(ApplyRetentionPolicyCommandHandler));
            }

            // For example, with three candidates where one is skipped, one fails and one succeeds,
            // the final log reads "Pruned with success 1/3".
            versionsPrunedWithSuccess += uninstalled ? 1 : 0;
        }

        LogFormatters.LogService(_logger, $"Pruned with success {versionsPrunedWithSuccess}/{versionsToPruneManifest.Count} for {payload.Manifest.Name}", nameof(ApplyRetentionPolicyCommandHandler));
    }

    /// <summary>
    /// Builds an installation machine in Uninstalling status and runs compensation to completion,
    /// returning the result's IsSuccess. It passes CancellationToken.None, so the handler's token
    /// does not cut an uninstall short.
    /// </summary>
    private async Task<bool> ExecuteUninstall(WorkflowPayload payload)
    {
        var uninstallMachineResult = await _stateMachineFactory.CreateInstallationMachine(payload, InstallationStatus.Uninstalling, false)
            .CompensateUntilCompletion(CancellationToken.None);
        return uninstallMachineResult.IsSuccess;
    }
}
