/*
 * Registers ApplicationLogsFileSupport with the dependency-injection container as the singleton
 * ICompressFile implementation. Its ILogFolderInfoService dependency is resolved from the same
 * container.
 */
using System.Diagnostics.CodeAnalysis;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using VELNONOR.AppDiagnostics.SupportData.Logs.FileSupport;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Installers
{
    [ExcludeFromCodeCoverage]
    public class FileSupportInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<ICompressFile, ApplicationLogsFileSupport>();
        }
    }
}
