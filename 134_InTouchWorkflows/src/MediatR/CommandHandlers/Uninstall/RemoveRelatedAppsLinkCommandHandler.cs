/*
 * Deletes the stored relations between this app version and other apps from the application
 * repository. The name and version are read from the command payload's manifest.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveRelatedAppsLinkCommandHandler(IApplicationRepository _applicationRepository) : TestableAsyncRequestHandler<RemoveRelatedAppsLink>
{
    protected override async Task Handle(RemoveRelatedAppsLink command, CancellationToken cancellationToken)
    {
        await _applicationRepository.RemoveAppRelations(command.Payload.Manifest.Name, command.Payload.Manifest.FullVersionName);
    }
}
