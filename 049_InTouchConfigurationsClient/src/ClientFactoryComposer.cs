using System.Diagnostics.CodeAnalysis;
using Velnonor.Logging;
using GDPR.Core;
using InTouch.Configurations.Client.Clients;
using InTouch.Configurations.Client.Services.Configurations;
using InTouch.Conventions;
using InTouch.SymlinksManagement.Services;

namespace InTouch.Configurations.Client
{
    /// <summary>
    /// Performs manual composition operations for projects that can not use DI manager. 
    /// As a best practice, only this class should be used to compose InTouchConfigurationsFactory and it's dependencies. 
    /// Future releases of this library may change the constructors of InTouchConfigurationsFactory and it's dependencies.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ClientFactoryComposer
    {
        public static IInTouchConfigurationsClientFactory Compose(ILogger logger)
        {
            // Constructing the provider creates the global settings file and its folder when they
            // are missing, so composing touches the disk and can throw.
            var settingsProvider = new GlobalSettingsProvider(logger);
            var symbolicLinkManager = new SymbolicLink(new InstalledInTouchFolderContext(), logger);
            // One GDPR client instance is shared by the application environment and the factory.
            IGDPRCoreClient gdpr = new GDPRCoreClientFactory().NewGDPRCoreClient();
            var appEnvironment = new ApplicationEnvironment(gdpr);
            return new InTouchConfigurationsClientFactory(settingsProvider, logger, symbolicLinkManager, appEnvironment, gdpr);
        }
    }
}
