/*
 * Creates the folder for a new application version from the manifest's dependency and plugin
 * files. Any failure, whether a false status or an exception, becomes an IOException naming the
 * application and version.
 */
using System.IO;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class CreateNewVersionFolderCommandHandler 
    : TestableAsyncRequestHandler<InstallationStates.CreateNewVersionFolder>
{
    private readonly IVersionFolderManager _versionFolderManager;

    public CreateNewVersionFolderCommandHandler(IVersionFolderManager versionFolderManager)
    {
        _versionFolderManager = versionFolderManager;
    }

    protected override Task Handle(
        InstallationStates.CreateNewVersionFolder payload,
        CancellationToken cancellationToken)
    {
        Exception? lastError = null;
        
        try
        {
            // Each entry pairs a file's hash with its destination path joined to its file name.
            // Dependencies come first, then plugins.
            var files = payload.Manifest
                .Dependencies
                .Concat(payload.Manifest.Plugins)
                .Select(file => (file.FileHash, Path.Combine(file.DestinationPath, file.FileName))).ToList();
            
            var createStatus = _versionFolderManager.CreateNewVersionFolder(
                payload.Manifest.Name,
                payload.Manifest.FullVersionName,
                files);

            // A false status falls through to the throw below with no inner exception.
            if (createStatus) return Task.CompletedTask;
        }
        catch (Exception e)
        {
            // The caught exception is kept so it can become the inner exception of the IOException
            // thrown below.
            lastError = e;
        }
        
        throw new IOException("Failed to create folder to " + payload.Manifest.Name + " on version " +
                              payload.Manifest.FullVersionName, lastError);
    }
}
