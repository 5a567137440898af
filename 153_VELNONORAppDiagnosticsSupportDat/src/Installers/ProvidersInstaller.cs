/*
 * Registers DataServicesConfigurations as the singleton IDataServicesConfigurations, so one
 * instance supplies the repository folder and file name to the storage repository.
 */
using System.Diagnostics.CodeAnalysis;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using VELNONOR.AppDiagnostics.SupportData.Logs.Providers;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Installers
{
    [ExcludeFromCodeCoverage]
    public class ProvidersInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<IDataServicesConfigurations, DataServicesConfigurations>();
        }
    }
}
