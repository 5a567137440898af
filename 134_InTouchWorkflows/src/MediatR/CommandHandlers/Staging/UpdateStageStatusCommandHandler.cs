/*
 * Records a stage status for the manifest's name, full version and channel in the stage
 * repository. Moving to Staging starts a staging entry, and every other status updates the
 * existing one.
 */
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Extensions;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class UpdateStageStatusCommandHandler 
    : TestableAsyncRequestHandler<UpdateStatusCommand<StageStatus>>
{
    private readonly IStageRepository _applicationRepository;

    public UpdateStageStatusCommandHandler(IStageRepository applicationRepository)
    {
        _applicationRepository = applicationRepository;
    }
    
    protected override async Task Handle(
        UpdateStatusCommand<StageStatus> payload, 
        CancellationToken cancellationToken)
    {
        // Staging goes through StartStagingVersion, which receives no status argument. Every other
        // status, such as Unstaged, is passed to UpdateStagingStatus.
        if (payload.NewStatus == StageStatus.Staging)
        {
            await _applicationRepository.StartStagingVersion(
                payload.Manifest.Name, 
                payload.Manifest.FullVersionName,
                payload.Manifest.Channel);
        }
        else
        {
            await _applicationRepository.UpdateStagingStatus(
                payload.Manifest.Name, 
                payload.Manifest.FullVersionName,
                payload.Manifest.Channel,
                payload.NewStatus);
        }
    }
}
