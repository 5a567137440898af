/*
 * Deletes the staging record kept for the manifest's app name and full version from the stage
 * repository, and waits for the repository call to finish.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveStagedAppCommandHandler(IStageRepository _stageRepository) : TestableAsyncRequestHandler<RemoveStagedApp>
{
    protected override async Task Handle(RemoveStagedApp notification, CancellationToken cancellationToken)
    {
        await _stageRepository.RemoveStageInfo(notification.Manifest.Name, notification.Manifest.FullVersionName);

    }
}
