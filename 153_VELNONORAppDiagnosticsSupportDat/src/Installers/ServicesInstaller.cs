/*
 * Registers LogFolderInfoService as the singleton ILogFolderInfoService, which the file-support
 * code uses to look up log folders by application code.
 */
using System.Diagnostics.CodeAnalysis;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using VELNONOR.AppDiagnostics.SupportData.Logs.Services;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Installers
{
    [ExcludeFromCodeCoverage]
    public class ServicesInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<ILogFolderInfoService, LogFolderInfoService>();
        }
    }
}
