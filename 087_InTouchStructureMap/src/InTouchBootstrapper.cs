/*
 * Configures a StructureMap container for InTouch. It adds a logging registry, scans assemblies in
 * the application base directory for registries in the namespace named by
 * InTouchService.ShortName, and wires the folder context and configuration client factory. A
 * second Configure then populates from an empty ServiceCollection before auto-start services are
 * resolved.
 */
namespace InTouch.StructureMap;

using System;
using System.Linq;
using InTouch.Conventions;
using InTouch.Configurations.Client;
using InTouch.Configurations.Client.Clients;
using InTouch.Logging;
using Microsoft.Extensions.DependencyInjection;
using Velnonor.Logging;
using global::StructureMap;

public static class InTouchBootstrapper
{
    public static IContainer Scan(
        IContainer container,
        bool attachConsoleLogger,
        Func<bool, LoggingRegistry>? loggingRegistry = null)
    {
        container.Configure(cfg =>
        {
            // A caller-supplied factory replaces the default registry and receives the same
            // console-logger flag.
            cfg.AddRegistry(loggingRegistry is null
                ? new LoggingRegistry(attachConsoleLogger)
                : loggingRegistry(attachConsoleLogger));
            cfg.Scan(scanner =>
            {
                scanner.IncludeNamespace(InTouchService.ShortName);
                scanner.AssembliesAndExecutablesFromApplicationBaseDirectory();
                scanner.LookForRegistries();
            });

            cfg.For<IProvideInTouchFolderContext>()
                .Use<InstalledInTouchFolderContext>();
            
            cfg.For<IInTouchConfigurationsClientFactory>()
                .Use(context => ClientFactoryComposer.Compose(context.GetInstance<ILogger>()));
        });
        
        container.Configure(configurator => { configurator.Populate(new ServiceCollection()); });
        // ToList forces every IAutoStart to be created now; the list itself is discarded.
        container.GetAllInstances<IAutoStart>().ToList();

        return container;
    }
}
