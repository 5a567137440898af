/*
 * Configures the setup tool's host: the StartupTool base registrations plus SetupHostService as
 * the hosted service that performs the install.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.Service.Host.Setup;

internal class StartupSetup: StartupTool
{
    public StartupSetup(IConfiguration configuration) : base(configuration) {}

    protected override void ConfigureAdditionalServices(IConfiguration configuration, IServiceCollection services)
    {
        services.AddHostedService<SetupHostService>();
    }
}
