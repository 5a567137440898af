/*
 * Repairs a single app named by RepairOptions as a one-shot hosted job, and reports the outcome
 * only through the exit code passed to Program.StopApplication. ExecuteAsync refuses to start
 * while the monitor reports the service as running. It then sends a heal command for unfinished
 * operations and runs ExecuteRepairAsync inside a RunActionWithUpdatesDisabledCommand whose flag
 * comes from the options. ExecuteRepairAsync fetches the manifest, builds a repair command from it
 * and waits for the running-operations manager to finish it, mapping the operation exit code to a
 * RepairHostExitCode.
 */
using Velnonor.Logging;
using InTouch.Configurations.Host.Repair;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.Logging;
using InTouch.Service.Host.Common;
using InTouch.Workflows.StateMachine;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using static InTouch.Workflows.MediatR.Commands.Repair;
using MediatR;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.MediatR.Commands;
using InTouch.IPC.DTOs.OperationEvents;
using static InTouch.Workflows.StateMachine.Generated.HealingStates;

namespace InTouch.Service.Host.Repair
{
    internal class RepairHostService : BackgroundService
    {
        private readonly ILogger _logger;
        private readonly IMediator _mediator;
        private readonly IManageRunningOperations _manageRunningOperations;
        private readonly IInTouchMonitor _inTouchMonitor;
        private readonly IHostApplicationLifetime _applicationLifetime;
        private readonly RepairOptions _options;

        public RepairHostService(ILogger logger,
                                 IMediator mediator,
                                 IManageRunningOperations manageRunningOperations,
                                 IInTouchMonitor inTouchMonitor,
                                 IHostApplicationLifetime applicationLifetime,
                                 RepairOptions options)
        {
            _logger = logger;
            _mediator = mediator;
            _manageRunningOperations = manageRunningOperations;
            _inTouchMonitor = inTouchMonitor;
            _applicationLifetime = applicationLifetime;
            _options = options;
        }

        /// <summary>
        /// Order matters here. The running-service check comes first, so nothing is healed or
        /// repaired while ServiceHost runs, and healing completes before the repair starts. The int
        /// returned by the mediator send becomes the process exit code.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Check if the service is running, abort the operation if it's the case
            if (await _inTouchMonitor.IsServiceRunningAsync())
            {
                _logger.Debug($"{GetType().Name} can't be executed while ServiceHost is running.");
                // The early return is required; without it the heal and repair would still run
                // after the stop was requested.
                Program.StopApplication(_applicationLifetime, (int)RepairHostExitCode.FailedPrerequisiteNotMet);
                return;
            }

            // Heal unfinished operations
            await HealUnfinishedOperationsAsync();

            // Start heal process
            var exitCode = await _mediator.Send(new RunActionWithUpdatesDisabledCommand(
                async () => await ExecuteRepairAsync(),
                _options.DisableAutoUpdates),
                stoppingToken);

            // Close the program
            Program.StopApplication(_applicationLifetime, exitCode);
        }

        /// <summary>
        /// Sends the HealRunningOperations command; ExecuteAsync awaits it so healing finishes
        /// before the repair command is built.
        /// </summary>
        private Task HealUnfinishedOperationsAsync()
        {
            return _mediator.Send(new HealRunningOperations(new HealPayload(Guid.Empty)));
        }

        private async Task<int> ExecuteRepairAsync()
        {
            try
            {
                var manifest = await RetrieveManifestAsync();
                // A null manifest means RetrieveManifestAsync already caught and logged the
                // failure, so no command is built.
                if (manifest == null)
                {
                    return (int)RepairHostExitCode.FailedManifestNotFound;
                }

                // Name, version and channel come from the fetched manifest rather than straight
                // from the options; the operation gets a new id and its own
                // CancellationTokenSource.
                var command = new Command(
                    manifest.Name,
                    manifest.FullVersionName,
                    manifest.Channel,
                    Guid.NewGuid(),
                    _options.Cache,
                    _options.RepairRelatedApps,
                    new CancellationTokenSource());

                // RunOperation yields a handle whose RunningTask completes with the operation
                // result, so awaiting it waits for the whole repair.
                var result = await _manageRunningOperations
                    .RunOperation(command)
                    .Result
                    .RunningTask;

                LogFormatters.LogSetup(_logger,
                    result.ExitCode == OperationExitCodeEnum.Success
                        ? $"{manifest.Name} repair success for {manifest.FullVersionName} in {manifest.Channel}"
                        : $"{manifest.Name} repair failed with status code {result} for {manifest.FullVersionName} in {manifest.Channel}");
                // The operation exit code is mapped through ConvertToRepairHostExitCode whether
                // the repair succeeded or not.
                return (int)result.ExitCode.ConvertToRepairHostExitCode();
            }
            catch (Exception e)
            {
                // Exceptions from building or running the command end here. The message uses
                // option values because the manifest variable is not in scope in this block.
                LogFormatters.LogRepairError(_logger, $"Unable to finish {_options.App} repair operation for {_options.Version} in {_options.Channel}", e);
                return (int)RepairHostExitCode.FailedUnexpectedly;
            }
        }

        /// <summary>
        /// Returns null instead of throwing on any failure to fetch the manifest, after logging it;
        /// ExecuteRepairAsync turns that null into FailedManifestNotFound.
        /// </summary>
        private async Task<Manifest?> RetrieveManifestAsync()
        {
            try
            {
                var manifest = await _mediator.Send(new GetManifestQuery(_options.App, _options.Version, _options.Channel, _options.Cache));
                LogFormatters.LogRepair(_logger, $"{manifest.Name} Manifest obtained successfully for {manifest.FullVersionName} in {manifest.Channel}");
                return manifest;
            }
            catch (Exception e)
            {
                LogFormatters.LogRepairError(_logger, $"Failed to retrieve {_options.App} manifest for {_options.Version} in {_options.Channel}", e);
                return null;
            }
        }
    }
}
