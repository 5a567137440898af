/*
 * Before staging begins, marks the application's currently staged version as Unstaged when it
 * differs from the incoming manifest. Upgrades leave the staged version untouched.
 */
using InTouch.DTO;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class PrepareToStartStageCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.PrepareToStage>
{
    private readonly IStageRepository _stageRepository;

    public PrepareToStartStageCommandHandler(IStageRepository stageRepository)
    {
        _stageRepository = stageRepository;
    }
    
    protected override async Task Handle(
        StagingStates.PrepareToStage payload, 
        CancellationToken cancellationToken)
    {
        await UnStagePreviousVersion(payload.Payload);
    }

    private async Task UnStagePreviousVersion(WorkflowPayload payload)
    {
        // Upgrade returns before any repository access.
        if (payload.Context == OperationContext.Upgrade)
        {
            return;
        }
        // Only the first staged entry returned for the application is considered.
        var existsAnotherStageVersion = _stageRepository.GetStagedApplications(payload.Manifest.Name).FirstOrDefault();

        // Because && binds tighter than ||, this skips when nothing is staged or when both version
        // and channel match. The same version on a different channel is still unstaged.
        if (existsAnotherStageVersion is null || 
            existsAnotherStageVersion.Version == payload.Manifest.FullVersionName && 
            existsAnotherStageVersion.Channel == payload.Manifest.Channel)
        {
            return;
        }
        
        await _stageRepository.UpdateStagingStatus(
            existsAnotherStageVersion.App, 
            existsAnotherStageVersion.Version,
            existsAnotherStageVersion.Channel,
            StageStatus.Unstaged);
    }
}
