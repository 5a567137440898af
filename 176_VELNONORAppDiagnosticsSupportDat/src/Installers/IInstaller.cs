/*
 * Contract for a unit that registers its services into a service collection.
 */
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers
{
    public interface IInstaller
    {
        void InstallServices(IServiceCollection services);
    }
}
