/*
 * Writes a new installed-version status for an app by passing the whole manifest and the requested
 * status to the application repository. The repository decides how the record is found and
 * updated; the handler adds no checks of its own.
 */
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.StateMachine;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class UpdateVersionStatusCommandHandler : TestableAsyncRequestHandler<UpdateStatusCommand<InstallationStatus>>
{
    private readonly IApplicationRepository _applicationRepository;
    
    protected override async Task Handle(UpdateStatusCommand<InstallationStatus> payload, CancellationToken cancellationToken)
    {
        await _applicationRepository.UpdateInstalledVersionStatus(payload.Manifest, payload.NewStatus);
    }

    public UpdateVersionStatusCommandHandler(IApplicationRepository applicationRepository)
    {
        _applicationRepository = applicationRepository;
    }
}
