/*
 * Startup configuration for the repair tool: on top of the StartupTool base setup, it registers
 * RepairHostService as its one additional hosted service.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.Service.Host.Repair
{
    internal class StartupRepair : StartupTool
    {
        public StartupRepair(IConfiguration configuration) : base(configuration)
        {
        }

        protected override void ConfigureAdditionalServices(IConfiguration configuration, IServiceCollection services)
        {
            services.AddHostedService<RepairHostService>();
        }
    }
}
