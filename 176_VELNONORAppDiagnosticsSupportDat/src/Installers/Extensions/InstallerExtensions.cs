/*
 * Finds every public, concrete IInstaller type in an assembly, creates each with its parameterless
 * constructor, and lets it register services into the given collection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class InstallerExtensions
    {
        public static void InstallServicesInEntryAssembly(this IServiceCollection services)
        {
            InstallServicesInAssembly(services, Assembly.GetEntryAssembly());
        }

        public static void InstallServicesInAssembly(this IServiceCollection services, Assembly assembly)
        {
            // Activator.CreateInstance throws for a type without a public parameterless
            // constructor. ToList creates all installers before any InstallServices call runs.
            assembly.ExportedTypes.Where(x => typeof(IInstaller).IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract)
                .Select(Activator.CreateInstance)
                .Cast<IInstaller>()
                .ToList()
                .ForEach(installer => installer.InstallServices(services));
        }
    }
}
