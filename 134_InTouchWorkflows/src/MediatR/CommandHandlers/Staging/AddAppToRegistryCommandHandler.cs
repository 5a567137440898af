/*
 * Registers a staged application version in the registry, including its file associations, about
 * URL, publisher and an uninstall command line, and then refreshes the desktop so the changes show
 * up. The uninstall command differs depending on whether the application being registered is the
 * service itself.
 */
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.FilesManagement.Services.Registry;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.StateMachine.Generated;
using InTouch.Workflows.Services.Processes;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class AddAppToRegistryCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.AddAppToRegistry>
{
    private readonly IRegistryManager _registryManager;
    private readonly IMediator _mediatR;
    private readonly IProvideWorkflowConfigurations _configurations;
    private readonly IProcessLauncher _launcher;
    private readonly ILogger _logger;

    public AddAppToRegistryCommandHandler(IRegistryManager registryManager,
        IMediator mediatR,
        IProvideWorkflowConfigurations configurations,
        IProcessLauncher launcher,
        ILogger logger)
    {
        _registryManager = registryManager;
        _mediatR = mediatR;
        _configurations = configurations;
        _launcher = launcher;
        _logger = logger;
    }

    protected override async Task Handle(
        StagingStates.AddAppToRegistry payload, 
        CancellationToken cancellationToken)
    {
        var name = payload.Manifest.Name;
        var versionAppFolder = InTouchEnvironment.AppVersionRepositoryFolder(name, payload.Manifest.FullVersionName);
        var executableFileInfo = new FileInfo(Path.Combine(versionAppFolder, payload.Manifest.ExecutablePath));

        // A self-update is detected when the application's name equals the service's short name.
        var isSelfUpdate = InTouchService.ShortName == name;
        var uninstallMode = isSelfUpdate ? "FullUninstall" : "Uninstall";
        // On a self-update the uninstall tool is resolved inside the new version folder and run in
        // FullUninstall mode. For other applications it is resolved under the service's
        // installation folder and run in Uninstall mode.
        var toolRelativePath = isSelfUpdate 
            ? Path.GetFullPath(Path.Combine(versionAppFolder, _configurations.UninstallToolRelativePath))
            : Path.GetFullPath(Path.Combine(InTouchEnvironment.AppInstallationFolder(InTouchService.ShortName), _configurations.UninstallToolRelativePath));
        // The tool path and application name are wrapped in quotes so that spaces survive, giving
        // for example "<tool path>" --application "Foo" --mode Uninstall.
        var uninstallArguments = $@"""{toolRelativePath}"" --application ""{name}"" --mode {uninstallMode}";

        var setup = new RegistrySetup(
            name,
            payload.Manifest.FullVersionName,
            executableFileInfo,
            payload.Manifest.FileAssociations,
            executableFileInfo,
            _configurations.RegistryUrlAbout,
            InTouchRegistryConfigurations.DefaultPublisherName,
            uninstallArguments
        );

        _registryManager.RegisterApplication(setup);
        _logger.Debug("Refreshing desktop");
        // The refresh runs only after the registry write, so the desktop picks up the newly
        // registered entries.
        ExplorerRefresher.Refresh();
        _logger.Debug("Refreshed desktop");
    }
}
