/*
 * Finds IInstaller implementations in an assembly by reflection and runs each against one service
 * collection and configuration.
 */
namespace InTouch.StructureMap.Installers;

using System;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

public static class InstallerExtensions
{
    public static void InstallServicesInEntryAssembly(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        InstallServicesInAssembly(services, configuration, Assembly.GetEntryAssembly()!);
    }

    public static void InstallServicesInAssembly(
        this IServiceCollection services,
        IConfiguration configuration,
        Assembly assembly)
    {
        // Only exported concrete types qualify, and each needs a public parameterless constructor
        // for Activator.CreateInstance; ToList creates every installer before any of them runs.
        assembly.ExportedTypes
            .Where(x => typeof(IInstaller).IsAssignableFrom(x)
                && !x.IsInterface && !x.IsAbstract)
            .Select(Activator.CreateInstance)
            .Cast<IInstaller>()
            .ToList()
            .ForEach(installer => installer.InstallServices(services, configuration));
    }
}
