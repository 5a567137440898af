/*
 * Registers the file producers and the zip service as singletons. Each event log category gets a
 * text and an evtx producer, registered separately as IGenerateFile and ICompressFile, so each
 * interface resolves its own instance. Registration order is the order in which the container
 * enumerates them.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Installers
{
    [ExcludeFromCodeCoverage]
    public class FileSupportInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            InstallEventViewerServicesForCategory(services, "Application");
            InstallEventViewerServicesForCategory(services, "System");

            services.AddSingleton<IGenerateFile, MsInfoFileSupport>();
            services.AddSingleton<ICompressFile, MsInfoFileSupport>();

            services.AddSingleton<IGenerateZipFiles, ZipGenerationService>();
        }
        
        /// <summary>
        /// ActivatorUtilities supplies the category as an extra constructor argument and resolves
        /// the exporter service from the container.
        /// </summary>
        private void InstallEventViewerServicesForCategory(IServiceCollection services, string category)
        {
            services.AddSingleton<IGenerateFile>(x =>
                ActivatorUtilities.CreateInstance<TxtEventLogFileSupport>(x, category));
            services.AddSingleton<ICompressFile>(x =>
                ActivatorUtilities.CreateInstance<TxtEventLogFileSupport>(x, category));

            services.AddSingleton<IGenerateFile>(x =>
                ActivatorUtilities.CreateInstance<EvtxEventLogFileSupport>(x, category));
            services.AddSingleton<ICompressFile>(x =>
                ActivatorUtilities.CreateInstance<EvtxEventLogFileSupport>(x, category));
        }
    }
}
