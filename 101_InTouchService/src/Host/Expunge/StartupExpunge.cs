/*
 * Startup configuration for the uninstall tool, which adds the uninstall background service to
 * whatever the StartupTool base registers.
 */
using InTouch.Configurations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace InTouch.Service.Host.Expunge;

internal class StartupExpunge : StartupTool
{
	public StartupExpunge(IConfiguration configuration) : base(configuration)
	{
	}

	protected override void ConfigureAdditionalServices(IConfiguration configuration, IServiceCollection services)
	{
		services.AddHostedService<ExpungeHostService>();
	}
}
