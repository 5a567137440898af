/*
 * Startup configuration for the setup-as-admin tool: besides the StartupTool base setup, it
 * registers SetupAsAdminHostService and HeartBeatHostService as hosted services, so both run in
 * the same host.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using InTouch.Service.Host.WindowsService;

namespace InTouch.Service.Host.SetupAsAdmin
{
    internal class StartupSetupAsAdmin : StartupTool
    {
        public StartupSetupAsAdmin(IConfiguration configuration) : base(configuration)
        {
        }

        protected override void ConfigureAdditionalServices(IConfiguration configuration, IServiceCollection services)
        {
            services.AddHostedService<SetupAsAdminHostService>();
            services.AddHostedService<HeartBeatHostService>();
        }
    }
}
