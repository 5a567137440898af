/*
 * Runs pending install, repair and uninstall operations under the Administrator role as a one-shot
 * hosted job, and ends the process with an exit code. ExecuteAsync checks the role and stops the
 * service named by InTouchService.ShortName if it is running. It then collects the unfinished
 * operations and the root operations for the apps in the options, sends a heal command, and runs
 * ExecuteSetupAsAdminAsync inside a command that disables updates. That method merges the two
 * lists, runs each operation concurrently through a validate-then-run path, and reduces the
 * results to one exit code. The service is started again in a finally block once the work ends or
 * fails.
 */
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using InTouch.Conventions;
using MediatR;
using InTouch.Service.Host.Common;
using IServicesController = InTouch.ServiceMonitor.Monitor.Service.IServicesController;
using InTouch.Logging;
using Velnonor.Logging;
using InTouch.Configurations.Host.SetupAsAdmin;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.Service.Host.WindowsService;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.MediatR.Queries;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.StateMachine;
using static InTouch.Workflows.StateMachine.Generated.HealingStates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using RepairCommand = InTouch.Workflows.MediatR.Commands.Repair.Command;
using UninstallCommand = InTouch.Workflows.MediatR.Commands.Uninstall.Command;

namespace InTouch.Service.Host.SetupAsAdmin
{
    /// <summary>
    /// This service is used to set up InTouch as <see cref="WindowsBuiltInRole.Administrator"/>.
    /// </summary>
    internal class SetupAsAdminHostService : BackgroundService
    {
        private readonly ILogger _logger;
        private readonly IMediator _mediator;
        /// <summary>
        /// Used only to find the service named by InTouchService.ShortName, so it can be stopped
        /// before the work and started again afterwards.
        /// </summary>
        private readonly IServicesController _servicesController;
        /// <summary>
        /// Runs every install, repair and uninstall command and exposes the task that completes
        /// with each command's result.
        /// </summary>
        private readonly IManageRunningOperations _manageRunningOperations;
        private readonly IHostApplicationLifetime _appLifetime;
        /// <summary>
        /// Supplies the AppInfos whose root operations take priority, and the Cache value passed to
        /// install validation and to the install and repair commands.
        /// </summary>
        private readonly SetupAsAdminOptions _options;

        public SetupAsAdminHostService(ILogger logger,
                                       IMediator mediator,
                                       IServicesController servicesController,
                                       IHostApplicationLifetime appLifetime,
                                       IManageRunningOperations manageRunningOperations,
                                       SetupAsAdminOptions options)
        {
            _logger = logger;
            _mediator = mediator;
            _servicesController = servicesController;
            _appLifetime = appLifetime;
            _manageRunningOperations = manageRunningOperations;
            _options = options;
        }

        /// <summary>
        /// Both operation lists are read before the heal command is sent, so they reflect the state
        /// before healing. The service restart in finally runs on success and on any exception
        /// raised after the privilege check.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Without the Administrator role the run ends with exit code 1 before the service is
            // touched, so there is nothing to restart.
            if (!CheckAdministratorPrivileges(out var canceled))
            {
                Program.StopApplication(_appLifetime, canceled);
                return;
            }

            int exitCode;
            try
            {
                // Stop any running service to avoid keep users from using InTouch and it also clears any lock on InTouch files.
                ServicesController(
                    status => status == ServiceControllerStatus.Running,
                    sc => sc.Stop()
                );

                var operationsToResume = await GetUnfinishedOperations();
                var operationsToResumeThatRequireAdminPermissions = await GetRootOperationsForOperationsThatRequireAdminPermissions();
                await HealUnfinishedOperationsAsync();

                exitCode = await _mediator.Send(new RunActionWithUpdatesDisabledCommand(
                        async () => await ExecuteSetupAsAdminAsync(operationsToResume, operationsToResumeThatRequireAdminPermissions),
                        true),
                    stoppingToken);
            }
            catch
            {
                // Any exception from stopping the service, the queries, healing or the run
                // collapses to exit code 1.
                exitCode = 1;
            }
            finally
            {
                // Restart the Service which was stopped at the beginning
                ServicesController(
                    status => status != ServiceControllerStatus.Running,
                    sc => sc.Start()
                );
            }

            // Environment.Exit ends the process with the same exit code right after the host is
            // asked to stop.
            Program.StopApplication(_appLifetime, exitCode);
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Checks the current Windows identity for the built-in Administrator role and reports the
        /// result twice. The return value is true or false, and canceled is 0 or 1; ExecuteAsync
        /// uses canceled as the exit code.
        /// </summary>
        private bool CheckAdministratorPrivileges(out int canceled)
        {
            var windowsIdentity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(windowsIdentity);
            var hasAdministratorPrivileges = principal.IsInRole(WindowsBuiltInRole.Administrator);

            if (!hasAdministratorPrivileges)
            {
                // The PrivilegeNotHeldException is only attached to the warning for context and is
                // never thrown.
                LogFormatters
                    .LogBootstrapWarn(
                        _logger,
                        $"InTouch can only run setupAsAdmin if running as Administrator and {windowsIdentity.Name} doesn't have {nameof(WindowsBuiltInRole.Administrator)} role",
                        new PrivilegeNotHeldException());
            }

            canceled = hasAdministratorPrivileges ? 0 : 1;
            return hasAdministratorPrivileges;
        }

        private async Task<IReadOnlyCollection<RunningOp>> GetUnfinishedOperations()
        {
            return await _mediator.Send(new GetUnfinishedOperationsQuery());
        }

        /// <summary>
        /// Turns each entry of AppInfos into a RunningOp with its name, full version, channel and
        /// operation context, then asks GetRootOperationsQuery for the matching root operations.
        /// These are the operations that take precedence per app in ExecuteSetupAsAdminAsync.
        /// </summary>
        private async Task<IReadOnlyCollection<RunningOp>> GetRootOperationsForOperationsThatRequireAdminPermissions()
        {
            var appOperationContexts = _options.AppInfos.Select(
                    (appInfo) => new RunningOp(
                        appInfo.AppInfo.Name,
                        appInfo.AppInfo.FullVersion,
                        appInfo.AppInfo.Channel,
                        appInfo.OperationContext))
                .ToList();

            var result = await _mediator.Send(new GetRootOperationsQuery(appOperationContexts));
            return result;
        }

        private Task HealUnfinishedOperationsAsync()
        {
            return _mediator.Send(new HealRunningOperations(new HealPayload(Guid.Empty)));
        }

        /// <summary>
        /// Builds the work list by keeping each unfinished operation whose App matches no admin
        /// operation and appending all admin operations, so for a given app the admin-listed
        /// operation replaces the unfinished one. For example, unfinished A install and B repair
        /// plus admin B uninstall run A install and B uninstall. Each operation is dispatched on
        /// its Context: Uninstall and Repair are handled explicitly, every other context is treated
        /// as an install, and all of them run concurrently.
        /// </summary>
        private async Task<int> ExecuteSetupAsAdminAsync(IReadOnlyCollection<RunningOp> operationsToResume, IReadOnlyCollection<RunningOp> operationsToResumeThatRequireAdminPermissions)
        {
            // One CancellationTokenSource is shared by every command started below.
            var cancellationTokenSource = new CancellationTokenSource();

            // Resume install/uninstall/update with admin permissions
            var significantResults = (await Task.WhenAll(
                    operationsToResume
                        .Where(o => operationsToResumeThatRequireAdminPermissions.All(or => or.App != o.App))
                        .Concat(operationsToResumeThatRequireAdminPermissions)
                        .Select(operation => operation.Context switch
                            {
                                OperationContext.Uninstall => RunUninstallOperationAsync(operation, cancellationTokenSource),
                                OperationContext.Repair => RunRepairOperationAsync(operation, cancellationTokenSource),
                                _ => RunInstallOperationAsync(operation, cancellationTokenSource)
                            })
                        .ToList()))
                .Where(r => r switch
                {
                    SetupAsAdminHostExitCode.Success => false,
                    SetupAsAdminHostExitCode.AlreadyInstalled => false,
                    SetupAsAdminHostExitCode.HigherVersionAlreadyInstalled => false,
                    _ => true,
                })
                .ToList();

            // Task.WhenAll keeps input order, so after dropping Success, AlreadyInstalled and
            // HigherVersionAlreadyInstalled, the exit code is the first remaining result in
            // work-list order, not the first to finish. For results Success, X, Y it returns X; an
            // empty work list, or no remaining result, gives 0.
            return significantResults.Count > 0 ? (int)significantResults.First() : 0;
        }

        /// <summary>
        /// Validates the install through ValidateAppInstallQuery and runs it only when the result
        /// is ReadyToUpgrade, using the manifest the validation returned; any other validation
        /// result is converted straight to an exit code.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunInstallOperationAsync(RunningOp operation, CancellationTokenSource cancellationToken)
        {
            // This id only ties the validation and result log lines together; the command itself
            // gets a separate new Guid.
            var id = Guid.NewGuid();
            LogFormatters.LogService(_logger, $"Validation {id} installation for '{operation.App} {operation.Version}' in '{operation.Channel}'", GetType().Name);
            var (validationResult, manifest) = await _mediator.Send(new ValidateAppInstallQuery(operation.App, operation.Version, operation.Channel, OperationContext.Install, _options.Cache, false));
            LogFormatters.LogService(_logger, $"Validation {id} result was '{validationResult}'", GetType().Name);

            var exitCode = validationResult == ValidateInstallResult.ReadyToUpgrade
                ? await RunInstallCommandAsync(manifest, id, cancellationToken)
                : validationResult.ConvertToSetupAsAdminHostExitCode();
            LogFormatters.LogService(_logger, $"Installation {id} result '{exitCode}'", GetType().Name);
            return exitCode;
        }

        /// <summary>
        /// Same pattern as the install path: ValidateRepairQuery must return Ok before
        /// RunRepairCommandAsync runs, otherwise the validation result is converted to the exit
        /// code.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunRepairOperationAsync(RunningOp operation, CancellationTokenSource cancellationToken)
        {
            var id = Guid.NewGuid();
            LogFormatters.LogService(_logger, $"Validation {id} repair for '{operation.App} {operation.Version}' in '{operation.Channel}'", GetType().Name);
            var validationResult = await _mediator.Send(new ValidateRepairQuery(operation.App, operation.Version, operation.Channel));
            LogFormatters.LogService(_logger, $"Validation {id} result was '{validationResult}'", GetType().Name);

            var exitCode = validationResult == ValidateRepairResult.Ok
                ? await RunRepairCommandAsync(operation, id, cancellationToken)
                : validationResult.ConvertToSetupAsAdminHostExitCode();
            LogFormatters.LogService(_logger, $"Reparation {id} result '{exitCode}'", GetType().Name);
            return exitCode;
        }

        /// <summary>
        /// Validation uses only the app name and ignores the second tuple element; only an Ok
        /// result leads to RunUninstallCommandAsync.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunUninstallOperationAsync(RunningOp operation, CancellationTokenSource cancellationToken)
        {
            var id = Guid.NewGuid();
            LogFormatters.LogService(_logger, $"Validation {id} uninstall for '{operation.App}", GetType().Name);
            var (validationResult, _) = await _mediator.Send(new ValidateUninstallQuery(operation.App));
            LogFormatters.LogService(_logger, $"Validation {id} result was '{validationResult}'", GetType().Name);

            var exitCode = validationResult == ValidateUninstallResult.Ok
                ? await RunUninstallCommandAsync(operation.App, id, cancellationToken)
                : validationResult.ConvertToSetupAsAdminHostExitCode();
            LogFormatters.LogService(_logger, $"Uninstall {id} result '{exitCode}'", GetType().Name);
            return exitCode;
        }

        /// <summary>
        /// Exceptions are caught and turned into FailedUnexpectedly, so a failing command becomes
        /// one result instead of faulting the Task.WhenAll in ExecuteSetupAsAdminAsync.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunInstallCommandAsync(Manifest manifest, Guid guid, CancellationTokenSource cancellationToken)
        {
            try
            {
                LogFormatters.LogService(_logger, $"Installation {guid} starting for '{manifest.Name} {manifest.FullVersionName}' in '{manifest.Channel}'", GetType().Name);

                var installCommand = new InstallCommand(
                    manifest,
                    OperationContext.Install,
                    Guid.NewGuid(),
                    false,
                    _options.Cache,
                    cancellationToken,
                    true,
                    false
                );

                // The first await obtains the running-operation handle from RunOperation; the
                // second waits for its RunningTask to finish with the result.
                var result = await (
                            await
                           _manageRunningOperations.RunOperation(installCommand)
                            ).RunningTask;

                LogFormatters.LogSetup(_logger,
                    result.ExitCode == 0
                        ? $"{manifest.Name} installation success for {manifest.FullVersionName} in {manifest.Channel}"
                        : $"{manifest.Name} installation failed with status code {result} for {manifest.FullVersionName} in {manifest.Channel}");

                return result.ExitCode.ConvertToSetupAsAdminHostExitCode();
            }
            catch (Exception e)
            {
                LogFormatters.LogSetupError(_logger, $"Unable to finish {manifest.Name} installation for {manifest.FullVersionName} in {manifest.Channel}", e);
                return SetupAsAdminHostExitCode.FailedUnexpectedly;
            }
        }

        /// <summary>
        /// Mirrors RunInstallCommandAsync for repairs; false is passed where RepairHostService
        /// passes RepairRelatedApps.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunRepairCommandAsync(RunningOp operation, Guid guid, CancellationTokenSource cancellationToken)
        {
            try
            {
                LogFormatters.LogService(_logger, $"Reparation {guid} starting for '{operation.App} {operation.Version}' in '{operation.Channel}'", GetType().Name);

                var repairCommand = new RepairCommand(
                    operation.App,
                    operation.Version,
                    operation.Channel,
                    Guid.NewGuid(),
                    _options.Cache,
                    false,
                    cancellationToken
                );

                var result = await (
                            await
                           _manageRunningOperations.RunOperation(repairCommand)
                            ).RunningTask;

                LogFormatters.LogSetup(_logger,
                    result.ExitCode == 0
                        ? $"{operation.App} reparation success for {operation.Version} in {operation.Channel}"
                        : $"{operation.App} reparation failed with status code {result} for {operation.Version} in {operation.Channel}");

                return result.ExitCode.ConvertToSetupAsAdminHostExitCode();
            }
            catch (Exception e)
            {
                LogFormatters.LogSetupError(_logger, $"Unable to finish {operation.App} reparation for {operation.Version} in {operation.Channel}", e);
                return SetupAsAdminHostExitCode.FailedUnexpectedly;
            }
        }

        /// <summary>
        /// Builds the uninstall command from the app name alone and, like the other command
        /// runners, reports exceptions as FailedUnexpectedly.
        /// </summary>
        private async Task<SetupAsAdminHostExitCode> RunUninstallCommandAsync(string app, Guid guid, CancellationTokenSource cancellationToken)
        {
            try
            {
                LogFormatters.LogService(_logger, $"Reparation {guid} starting for '{app} ", GetType().Name);

                var uninstallCommand = new UninstallCommand(
                    app,
                    string.Empty,
                    Guid.NewGuid(),
                    cancellationToken
                );

                var result = await (
                            await
                           _manageRunningOperations.RunOperation(uninstallCommand)
                            ).RunningTask;

                LogFormatters.LogSetup(_logger,
                    result.ExitCode == 0
                        ? $"{app} was uninstalled with success"
                        : $"{app} uninstall failed with status code {result}");

                return result.ExitCode.ConvertToSetupAsAdminHostExitCode();
            }
            catch (Exception e)
            {
                LogFormatters.LogSetupError(_logger, $"Unable to finish {app} uninstall", e);
                return SetupAsAdminHostExitCode.FailedUnexpectedly;
            }
        }

        /// <summary>
        /// Applies the action only when the service exists and its current status satisfies the
        /// predicate, so a missing service is skipped. With the predicates in ExecuteAsync, the
        /// final start runs whenever the service is not running at that point, even if it was not
        /// running before the stop step.
        /// </summary>
        private void ServicesController(Predicate<ServiceControllerStatus> predicate, Action<ServiceController> action)
        {
            var sc = GetSqsServiceController();
            var status = sc?.Status;
            if (status != null && predicate.Invoke(status.Value))
            {
                action.Invoke(sc);
            }
        }

        /// <summary>
        /// Returns the service whose ServiceName equals InTouchService.ShortName by an exact,
        /// case-sensitive comparison, or null when none does; SingleOrDefault throws if more than
        /// one matches.
        /// </summary>
        private ServiceController GetSqsServiceController()
        {
            return _servicesController
                .GetServices()
                .SingleOrDefault(svc => svc.ServiceName.Equals(InTouchService.ShortName));
        }
    }
}
