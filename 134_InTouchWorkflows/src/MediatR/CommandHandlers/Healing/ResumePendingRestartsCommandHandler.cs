/*
 * Resumes installations that were left waiting on a restart, using the healing repository's
 * pending-restart records whose CanResume flag is set. Each one is handled in turn. Its manifest
 * is fetched through the mediator, then an install command is built and run through the operations
 * manager, and that command may run while the system is still healing. A failure for one
 * installation is logged and does not stop the rest.
 */
namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

using DataServicesClient.DTOs.Manifests;
using DataServicesClient.MediatR.Queries;
using InTouch.Sqlite.Repositories.Healing;
using Logging;
using MediatR.Commands;
using InTouch.MediatR.Definitions;
using Services.OperationManager;
using StateMachine.Generated;

public class ResumePendingRestartsCommandHandler : TestableAsyncRequestHandler<HealingStates.ResumePendingRestarts>
{
    private readonly IManageRunningOperations _operationsManager;
    private readonly IHealingRepository _healingRepository;
    private readonly Velnonor.Logging.ILogger _logger;
    private readonly global::MediatR.IMediator _mediatR;


    public ResumePendingRestartsCommandHandler(IManageRunningOperations operationsManager,
                                               IHealingRepository healingRepository,
                                               Velnonor.Logging.ILogger logger,
                                               global::MediatR.IMediator mediatR)
    {
        _operationsManager = operationsManager;
        _healingRepository = healingRepository;
        _logger = logger;

        _mediatR = mediatR;
    }

    protected override async Task Handle(HealingStates.ResumePendingRestarts payload, CancellationToken cancellationToken)
    {
        var applicationsToResume = _healingRepository.GetPendingRestartInstallations()
                                                     .Where((pi) => pi.CanResume)
                                                     .ToList();

        if (!applicationsToResume.Any()) return;

        // One execution id is created per run and passed as the parent id of every install
        // command, so all installs resumed in this run share it.
        var executionId = Guid.NewGuid();

        foreach (var installation in applicationsToResume)
        {

            // The manifest lookup uses the payload's cache. The install command below instead
            // takes its context and cache from the stored installation record, and its
            // cancellation and related-version check from the payload.
            var manifest = await _mediatR.Send(new GetManifestQuery(installation.Name, installation.Version, installation.Channel, payload.Payload.Cache), cancellationToken);

            // A missing manifest only logs a warning and skips this installation.
            if (manifest is null)
            {
                _logger.LogServiceWarn($"Will not resume installation for {installation.Name} {installation.Version} in {installation.Channel} because manifest could not be retrieved", nameof(HealingStates.ResumePendingRestarts));
                continue;
            }

            // The install resumes while the system heals after the restart.
            var installCommand = new InstallCommand(manifest: manifest,
                                                    context: installation.Context,
                                                    parentId: executionId,
                                                    cache: installation.Cache,
                                                    parentCancellation: payload.Payload.Cancellation,
                                                    checkLatestRelated: payload.Payload.CheckLatestRelated,
                                                    canExecuteWhileSystemIsHealing: true);

            // RunOperation is awaited before the resume message is logged, so a failure writes
            // only the error entry. The catch then lets the loop move on to the next installation.
            try
            {
                await _operationsManager.RunOperation(installCommand);

                _logger.LogService($"Resuming installation for {installation.Name} {installation.Version} in {installation.Channel}", nameof(HealingStates.ResumePendingRestarts));
            }
            catch (Exception installFailure)
            {
                _logger.LogServiceError($"Unexpected failure while resuming installation for {installation.Name} {installation.Version} in {installation.Channel}", nameof(HealingStates.ResumePendingRestarts), exception: installFailure);
            }

        }


    }
}
