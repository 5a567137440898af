/*
 * Rolls an app back to the version it had before its latest staging. It first requires that the
 * command targets the last staging attempt. It then takes the last unstaged version and rejects a
 * missing record or one equal to the current version and channel. Next it fetches that version's
 * manifest through a MediatR query, and finally runs a new staging machine from ScheduledToStage
 * to completion.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.StateMachine;
using MediatR;

namespace InTouch.Workflows.MediatR.Commands;

public class RollBackStageCommandHandler(IMediator _mediatR, IStageRepository _stageRepository, IStateMachineFactory _stateMachineFactory) : TestableAsyncRequestHandler<RollBackStageCommand>
{
    protected override async Task Handle(RollBackStageCommand command, CancellationToken cancellationToken)
    {
        if(!_stageRepository.IsLastStagingAttempt(command.Payload.Manifest.Name, command.Payload.Manifest.FullVersionName, command.Payload.Manifest.Channel))
        {
            throw new InvalidOperationException("Rollback is only available for the last staging attempt");
        }
        StagingResume? lastUnstagedVersion = _stageRepository.GetLastUnstagedVersion(command.Payload.Manifest.Name);

        if(lastUnstagedVersion == null)
        {
            throw new InvalidOperationException("There's no version available to rollback");
        }

        // A target counts as the same only when both version and channel match. The same version
        // on a different channel is still a valid rollback target.
        if(lastUnstagedVersion.Version == command.Payload.Manifest.FullVersionName && lastUnstagedVersion.Channel == command.Payload.Manifest.Channel)
        {
            throw new InvalidOperationException("Can't RollBack to the same version");
        }

        Manifest? manifest = await _mediatR.Send(
            new GetManifestQuery(command.Payload.Manifest.Name, lastUnstagedVersion.Version, lastUnstagedVersion.Channel, command.Payload.Cache), cancellationToken);

        if(manifest == null)
        {
            throw new InvalidOperationException("Rollback failed because Manifest not found for version " + lastUnstagedVersion.Version + " on channel " + lastUnstagedVersion.Channel);
        }

        // The payload keeps the command's context, id, cancellation source and related-check flag,
        // but carries the fetched older manifest, so the machine stages the rollback version.
        WorkflowPayload workflowPayload = new(manifest, command.Payload.Context, command.Payload.Id, command.Payload.Cancellation, command.Payload.CheckLatestRelated);

        // The machine runs with the payload's own cancellation token, not the handler's token.
        await _stateMachineFactory.CreateStagingMachine(workflowPayload, StageStatus.ScheduledToStage, true)
            .ProgressUntilCompletion(workflowPayload.Cancellation.Token);
    }
}
