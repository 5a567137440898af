/*
 * Removes the app's linked folder, which is found by app name alone rather than by version. It
 * throws an IOException when the version folder manager reports failure.
 */
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;
using InTouch.MediatR.Definitions;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class UnlinkVersionCommandHandler(IVersionFolderManager _versionFolderManager) : TestableAsyncRequestHandler<UnlinkVersion>
{
    protected override Task Handle(UnlinkVersion payload, CancellationToken cancellationToken)
    {
        if (!_versionFolderManager.RemoveLinkedFolder(payload.Manifest.Name))
        {
            throw new IOException("Failed to dispose " + payload.Manifest.Name + " link folder");
        }
        
        return Task.CompletedTask;
    }
}
