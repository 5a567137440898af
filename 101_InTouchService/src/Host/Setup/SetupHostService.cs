/*
 * Runs one install as a hosted background job and ends the process with an exit code that
 * describes the outcome. It refuses to run while the parent service is up. Otherwise it heals
 * unfinished operations, validates the requested app, version and channel, and then runs the
 * install through the operation manager, wrapped in RunActionWithUpdatesDisabledCommand. The
 * install result or the validation failure is passed to Program.StopApplication as the exit code.
 */
using InTouch.Configurations.Host.Setup;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.Logging;
using InTouch.Service.Host.Common;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.MediatR.Queries;
using InTouch.Workflows.StateMachine;
using static InTouch.Workflows.StateMachine.Generated.HealingStates;
using Velnonor.Logging;
using MediatR;
using Microsoft.Extensions.Hosting;

namespace InTouch.Service.Host.Setup;

internal class SetupHostService: BackgroundService
{
    private readonly ILogger _logger;
    private readonly IMediator _mediator;
    private readonly IManageRunningOperations _manageRunningOperations;
    private readonly IInTouchMonitor _inTouchMonitor;
    private readonly IHostApplicationLifetime _applicationLifetime;
    /// <summary>
    /// Settings for this run: app, version, channel and cache, plus the SkipPrerequisites and
    /// DisableAutoUpdates flags.
    /// </summary>
    private readonly SetupOptions _options;

    public SetupHostService(ILogger logger,
        IMediator mediator,
        IManageRunningOperations manageRunningOperations,
        IInTouchMonitor inTouchMonitor,
        IHostApplicationLifetime applicationLifetime,
        SetupOptions options)
    {
        _logger = logger;
        _mediator = mediator;
        _manageRunningOperations = manageRunningOperations;
        _inTouchMonitor = inTouchMonitor;
        _applicationLifetime = applicationLifetime;
        _options = options;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Checked first, before any healing or validation, so nothing is touched while the service
        // host runs; in that case the process exits with ParentServiceIsRunning.
        if (await _inTouchMonitor.IsServiceRunningAsync())
        {
            _logger.Debug($"{GetType().Name} can't be executed while ServiceHost is running.");
            Program.StopApplication(_applicationLifetime, (int)SetupHostExitCode.ParentServiceIsRunning);
            return;
        }

        // Awaited before validation, so validation sees the state left after healing.
        await HealUnfinishedOperationsAsync();

        (ValidateInstallResult validationResult, var manifest) = await _mediator.Send(
            new ValidateAppInstallQuery(
                _options.App,
                _options.Version,
                _options.Channel,
                OperationContext.Standard,
                _options.Cache,
                checkLatestRelated: false
            ), stoppingToken);

        int exitCode;

        // Only Ok runs the install. Any other result goes through ConvertTo, which has no arm for
        // Ok.
        if (validationResult == ValidateInstallResult.Ok)
        {
            // The install runs as a delegate inside RunActionWithUpdatesDisabledCommand, together
            // with _options.DisableAutoUpdates, and the command's int result becomes the exit
            // code.
            exitCode = await _mediator.Send(new RunActionWithUpdatesDisabledCommand(async () => await ExecuteInstallationAsync(manifest), _options.DisableAutoUpdates),
                 stoppingToken);
        }
        else
        {
            exitCode = (int)validationResult.ConvertTo();
        }

        Program.StopApplication(_applicationLifetime, exitCode);
    }

    private Task HealUnfinishedOperationsAsync()
    {
        // Returns the mediator's task without awaiting it; ExecuteAsync awaits it.
        return _mediator.Send(new HealRunningOperations(new HealPayload(Guid.Empty)));
    }

    private async Task<int> ExecuteInstallationAsync(Manifest manifest)
    {
        var id = Guid.NewGuid();

        try
        {
            var command = new InstallCommand(
                manifest,
                 OperationContext.Standard,
                 id,
                 _options.SkipPrerequisites,
                 _options.Cache,
                 new CancellationTokenSource());

            // RunOperation returns a task whose Result holds the running operation. Awaiting its
            // RunningTask waits for the install itself and yields the result carrying ExitCode.
            var result = await _manageRunningOperations.RunOperation(command).Result.RunningTask;

            _logger.LogSetup(
                result.ExitCode == OperationExitCodeEnum.Success
                    ? $"{manifest.Name} installation success for {manifest.FullVersionName} in {manifest.Channel}"
                    : $"{manifest.Name} installation failed with status code {result} for {manifest.FullVersionName} in {manifest.Channel}");

            // An exit code with no arm in ConvertToSetupHostExitCode throws inside this try, and
            // the catch below reports it as FailedUnexpectedly.
            return (int)result.ExitCode.ConvertToSetupHostExitCode();
        }
        catch (Exception ex)
        {
            // Any exception from building, starting or awaiting the operation is logged with the
            // requested app, version and channel, then reported as FailedUnexpectedly.
            _logger.LogSetupError($"Unable to finish {_options.App} installation for {_options.Version} in {_options.Channel}",
                ex);
            return (int)SetupHostExitCode.FailedUnexpectedly;
        }
    }
}
