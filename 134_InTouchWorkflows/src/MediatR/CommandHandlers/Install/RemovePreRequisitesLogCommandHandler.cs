/*
 * Deletes the stored prerequisites execution log for the app identified by the payload's manifest
 * name and full version name. All the work is delegated to the application repository, and the
 * handler keeps no state beyond that repository.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class RemovePreRequisitesLogCommandHandler : TestableAsyncRequestHandler<RemovePreRequisitesLog>
{
    private readonly IApplicationRepository _applicationRepository;

    protected override async Task Handle(RemovePreRequisitesLog payload, CancellationToken cancellationToken)
    {
        await _applicationRepository.RemovePreRequisitesExecutionLog(payload.Manifest.Name, payload.Manifest.FullVersionName);
    }

    public RemovePreRequisitesLogCommandHandler(IApplicationRepository applicationRepository) 
    { 
        _applicationRepository = applicationRepository;
    }
}
