/*
 * Removes an installed app's record, keyed by manifest name and full version, from the application
 * repository, after first calling the explorer refresher with debug log lines around that call.
 * The refresh runs synchronously before the awaited removal, so an exception from the refresh
 * stops the record from being removed. The repository call is the only awaited step.
 */
using Velnonor.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.Services.Processes;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class RemoveInstalledAppCommandHandler : TestableAsyncRequestHandler<RemoveInstalledApp>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IMediator _mediatR;
    private readonly IProvideWorkflowConfigurations _configurations;
    private readonly IProcessLauncher _launcher;
    private readonly ILogger _logger;

    protected override async Task Handle(RemoveInstalledApp payload, CancellationToken cancellationToken)
    {
        _logger.Debug("Refreshing desktop");
        ExplorerRefresher.Refresh();
        _logger.Debug("Refreshed desktop");
        await _applicationRepository.RemoveApp(payload.Manifest.Name, payload.Manifest.FullVersionName);
    }

    public RemoveInstalledAppCommandHandler(
        IApplicationRepository applicationRepository,
        IMediator mediatR, 
        IProvideWorkflowConfigurations configurations,
        IProcessLauncher launcher,
        ILogger logger)
    {
        _applicationRepository = applicationRepository;
        _mediatR = mediatR;
        _configurations = configurations;
        _launcher = launcher;
        _logger = logger;
    }
}
