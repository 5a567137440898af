/*
 * Registers WrappingExecutorFactory as the singleton IExecuteProcessFactory that MsInfoFileSupport
 * needs to run msinfo32.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Installers
{
    [ExcludeFromCodeCoverage]
    public class ProcessExecutorsInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<IExecuteProcessFactory, WrappingExecutorFactory>();
        }
    }
}
