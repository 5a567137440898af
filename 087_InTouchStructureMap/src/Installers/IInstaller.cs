/*
 * Contract for types that add registrations to a service collection from configuration.
 */
namespace InTouch.StructureMap.Installers;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

public interface IInstaller
{
    void InstallServices(IServiceCollection services, IConfiguration configuration);
}
