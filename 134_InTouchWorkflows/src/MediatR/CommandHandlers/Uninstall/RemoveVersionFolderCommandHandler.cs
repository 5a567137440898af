/*
 * Removes the folder of one app version through the version folder manager.
 */
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;
using InTouch.MediatR.Definitions;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveVersionFolderCommandHandler(IVersionFolderManager _versionFolderManager) : TestableAsyncRequestHandler<RemoveVersionFolder>
{
    protected override Task Handle(RemoveVersionFolder payload, CancellationToken cancellationToken)
    {
        // A false result becomes an exception naming the app and version, so the workflow treats
        // the removal as a failed step instead of moving on silently.
        if(!_versionFolderManager.RemoveVersionFolder(payload.Manifest.Name, payload.Manifest.FullVersionName))
        {
            throw new Exception("Failed to delete folder of " + payload.Manifest.Name + " on version " + payload.Manifest.FullVersionName);
        }

        return Task.CompletedTask;
    }
}
