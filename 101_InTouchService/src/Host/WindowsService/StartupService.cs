/*
 * Configures the Windows service's web host, with dependency registrations in ConfigureServices
 * and the request pipeline in Configure. Besides MVC controllers, health checks, the Data Services
 * SDK, AutoMapper and API versioning, it registers four hosted services that run alongside the web
 * host.
 */
using InTouch.ApiControllers.API.v1;
using InTouch.DataServicesClient;
using InTouch.DataServicesV2.Api.Sdk.Registration;
using InTouch.Service.Host.Common;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.Service.Host.WindowsService;

internal class StartupService
{
    private readonly IConfiguration _configuration;

    public StartupService(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddLogging();

        // Application Insights' own heartbeat is switched off; HeartBeatHostService, registered
        // below, publishes heartbeats separately.
        services.AddApplicationInsightsTelemetry(cfg => cfg.EnableHeartbeat = false);
        services.AddSingleton<ITelemetryInitializer, InTouchTelemetryInitializer>();

        // Controllers come from ApplicationController's assembly and are resolved from the
        // container, and JSON bodies with trailing commas are accepted.
        services.AddMvc()
            .AddApplicationPart(typeof(ApplicationController).Assembly)
            .AddControllersAsServices()
            .AddJsonOptions(configure =>
            {
                configure.JsonSerializerOptions.AllowTrailingCommas = true;
            });
        services.AddHealthChecks();
        services.AddDataServicesApiSdk(_configuration);
        services.AddAutoMapper(typeof(DataServicesClientRegistry));
        services.AddApiVersioning(options => options.ReportApiVersions = true);
        // Hosted services are started in registration order, so CommonHostService starts before
        // HeartBeatHostService, BootHostedService and MonitorStartStopHostedService.
        services.AddHostedService<CommonHostService>();
        services.AddHostedService<HeartBeatHostService>();
        services.AddHostedService<BootHostedService>();
        services.AddHostedService<MonitorStartStopHostedService>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        // UseRouting has to come before UseEndpoints; the health check endpoint answers at
        // api/health.
        app.UseRouting();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapHealthChecks("api/health");
            endpoints.MapControllers();
        });
    }
}
