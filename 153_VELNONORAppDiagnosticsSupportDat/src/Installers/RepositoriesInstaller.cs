/*
 * Wires the persistence chain as singletons: the JSON file serializer, the file-backed repository
 * that depends on it, and the context that depends on the repository.
 */
using System.Diagnostics.CodeAnalysis;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers;
using VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Context;
using VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository;
using VELNONOR.AppDiagnostics.SupportData.Logs.Providers;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Installers
{
    [ExcludeFromCodeCoverage]
    public class RepositoriesInstaller : IInstaller
    {
        public void InstallServices(IServiceCollection services)
        {
            services.AddSingleton<IJsonFileDeSerializer, JsonFileDeSerializer>();
            // A single repository instance means one named-mutex handle per container, closed when
            // the container disposes it.
            services.AddSingleton<IRepository, LogsJsonFileStorageRepository>();
            services.AddSingleton<ILogsContext, LogsContext>();
        }
    }
}
