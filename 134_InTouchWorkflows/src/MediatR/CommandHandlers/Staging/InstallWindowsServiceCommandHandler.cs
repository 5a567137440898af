/*
 * Installs or updates the Windows service for the version being staged. Manifests whose type is
 * not a service type are skipped. Before installing, the service of the last unstaged version is
 * uninstalled if its service name differs from the new one, so the old service does not stay
 * registered. A failed uninstall or install throws ConstraintException, and because the uninstall
 * runs first, a failed uninstall prevents the install.
 */
using System.Data;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Services.WindowsService;
using InTouch.Workflows.StateMachine.Generated;
using MediatR;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class InstallWindowsServiceCommandHandler : TestableAsyncRequestHandler<StagingStates.InstallWindowsService>
{
    private readonly IStageRepository _stageRepository;
    private readonly IWindowsServiceConfiguratorFactory _configuratorFactory;

    protected override Task Handle(
        StagingStates.InstallWindowsService payload,
        CancellationToken cancellationToken)
    {
        // Non-service manifest types end the step here, before any repository lookup or
        // configurator is requested.
        if (!_configuratorFactory.IsWindowsServiceType(payload.Manifest.Type))
        {
            return Task.CompletedTask;
        }
        
        var windowsServiceConfigurator = _configuratorFactory.GetConfigurator(payload.Manifest.Type);
        var manifest = payload.Manifest;
        
        TryUninstallPreviousService(manifest, windowsServiceConfigurator);
        
        InstallOrUpdateService(manifest, windowsServiceConfigurator);
        
        return Task.CompletedTask;
    }

    public InstallWindowsServiceCommandHandler(IStageRepository stageRepository, IWindowsServiceConfiguratorFactory configuratorFactory)
    {
        _stageRepository = stageRepository;
        _configuratorFactory = configuratorFactory;
    }
    
    private void TryUninstallPreviousService(Manifest manifest, IWindowsServiceConfigurator windowsServiceConfigurator)
    {
        // A null result means there is no unstaged earlier version, so there is nothing to remove.
        var unstagedApplication = _stageRepository.GetLastUnstagedVersion(manifest.Name);
        if (unstagedApplication is null)
        {
            return;
        }
        
        var serviceName = windowsServiceConfigurator.GetServiceName(unstagedApplication.App, unstagedApplication.Properties);
        var nextServiceName = windowsServiceConfigurator.GetServiceName(manifest.Name, manifest.Properties);
        // Service names are built from each version's name and properties. When they match, the
        // install-or-update call below handles that service and no uninstall is done. When a
        // properties change yields a different name, the old service is removed.
        if (serviceName.Equals(nextServiceName))
        {
            return;
        }
        
        UninstallService(unstagedApplication, windowsServiceConfigurator);
    }

    /// <summary>
    /// Uninstalls using the recorded app, version, executable and properties of the earlier
    /// version, and throws when the configurator reports failure.
    /// </summary>
    private static void UninstallService(StagingResume stagingResume,
        IWindowsServiceConfigurator windowsServiceConfigurator)
    {
        bool uninstalled = windowsServiceConfigurator.UninstallService(
            stagingResume.App,
            stagingResume.Version,
            stagingResume.Exe, 
            stagingResume.Properties);
        
        if (!uninstalled)
        {
            throw new ConstraintException($"Could not uninstall service {stagingResume.App} {stagingResume.Version}");
        }
    }
    
    /// <summary>
    /// Installs or updates the service from the new manifest's name, full version, executable path
    /// and properties, and throws when the configurator reports failure.
    /// </summary>
    private static void InstallOrUpdateService(Manifest manifest, IWindowsServiceConfigurator windowsServiceConfigurator)
    {
        var installed = windowsServiceConfigurator.InstallOrUpdateService(
            manifest.Name,
            manifest.FullVersionName,
            manifest.ExecutablePath,
            manifest.Properties);

        if (!installed)
        {
            throw new ConstraintException($"Could not install service {manifest.Name} {manifest.FullVersionName}");
        }
    }
}
