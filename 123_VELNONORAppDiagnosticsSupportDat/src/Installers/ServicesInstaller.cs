/*
 * Registers the event log exporter used by the text and evtx producers, and the support data
 * generator service, both as singletons.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.Services;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Installers
{
    [ExcludeFromCodeCoverage]
    public class ServicesInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<IEventLogExporterService, EventLogExporterService>();
            services.AddSingleton<ISupportDataFileGeneratorService, SupportDataFileGeneratorService>();
        }
    }
}
