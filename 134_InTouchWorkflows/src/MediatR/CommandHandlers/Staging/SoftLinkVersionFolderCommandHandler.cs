/*
 * Creates the application's folder and updates its link to point at the version being staged. It
 * passes the manifest's name and full version name to the linked app folder manager and then
 * completes synchronously.
 */
using InTouch.FilesManagement.Services.Symlink;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class SoftLinkVersionFolderCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.SoftLinkVersionFolder>
{
    private readonly ILinkedAppFolderManager _linkedAppFolderManager;

    public SoftLinkVersionFolderCommandHandler(ILinkedAppFolderManager linkedAppFolderManager)
    {
        _linkedAppFolderManager = linkedAppFolderManager;
    }

    protected override Task Handle(StagingStates.SoftLinkVersionFolder payload, CancellationToken cancellationToken)
    {
        _linkedAppFolderManager.CreateAppFolderAndUpdateLink(payload.Manifest.Name, payload.Manifest.FullVersionName);
        return Task.CompletedTask;
    }
}
