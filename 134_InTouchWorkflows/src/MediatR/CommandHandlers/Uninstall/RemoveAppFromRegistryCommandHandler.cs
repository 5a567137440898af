/*
 * Unregisters an app from the registry using its name, its file associations and the full
 * executable path. That path is built by joining the app's installation folder with the manifest's
 * relative executable path.
 */
using InTouch.Conventions;
using InTouch.FilesManagement.Services.Registry;
using InTouch.MediatR.Definitions;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveAppFromRegistryCommandHandler(IRegistryManager _registryManager) : TestableAsyncRequestHandler<RemoveAppFromRegistry>
{
    protected override Task Handle(RemoveAppFromRegistry payload, CancellationToken cancellationToken)
    {
        string app = payload.Manifest.Name;

        FileInfo executablePath = new(Path.Combine(InTouchEnvironment.AppInstallationFolder(app), payload.Manifest.ExecutablePath));
        _registryManager.UnRegisterApplication(new(payload.Manifest.Name, executablePath, payload.Manifest.FileAssociations));
        
        return Task.CompletedTask;
    }
}
