/*
 * Uninstalls the Windows service of an app version when the manifest type is a service type. For
 * any other type the step returns at once without touching a configurator. The factory picks a
 * configurator for the type, and a false result from its uninstall call becomes a
 * ConstraintException naming the app and version.
 */
using System.Data;

using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Services.WindowsService;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveWindowsServiceCommandHandler(IStageRepository _stageRepository, IWindowsServiceConfiguratorFactory _configuratorFactory) : TestableAsyncRequestHandler<RemoveWindowsService>
{
    protected override async Task Handle(RemoveWindowsService payload, CancellationToken cancellationToken)
    {
        if (!_configuratorFactory.IsWindowsServiceType(payload.Manifest.Type))
        {
            return;
        }

        var windowsServiceConfigurator = _configuratorFactory.GetConfigurator(payload.Manifest.Type);
        await UnstageWindowsService(payload.Manifest, windowsServiceConfigurator);
    }
    
    
    /// <summary>
    /// Runs synchronously; awaiting the completed task only keeps the async signature.
    /// </summary>
    private async Task UnstageWindowsService(Manifest manifest, IWindowsServiceConfigurator windowsServiceConfigurator)
    {
        UninstallService(manifest, windowsServiceConfigurator);
        await Task.CompletedTask;
    }
    
    private static void UninstallService(Manifest manifest, IWindowsServiceConfigurator windowsServiceConfigurator)
    {
        if (!windowsServiceConfigurator.UninstallService(manifest.Name, manifest.FullVersionName, manifest.ExecutablePath, manifest.Properties))
        {
            throw new ConstraintException("Could not uninstall service " + manifest.Name + " " + manifest.FullVersionName);
        } 
    }

   
}
