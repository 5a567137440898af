/*
 * Base for the host's ASP.NET Core startup classes. ConfigureServices adds logging, the data
 * services API SDK bound to configuration, AutoMapper profiles from the assembly holding
 * DataServicesClientRegistry, and the CommonHostService hosted service. It then hands the same
 * collection and configuration to the subclass hook for mode-specific registrations.
 */
using Files.Sdk.Installation;
using InTouch.ApiControllers;
using InTouch.Configurations;
using InTouch.DataServicesV2.Api.Sdk.Registration;
using InTouch.Logging;
using InTouch.MediatR;
using InTouch.OperatingSystem;
using InTouch.Service.Host.Common;
using InTouch.Service.Host.WindowsService;
using InTouch.TaskScheduling;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.Service {
  internal abstract class StartupTool {

    protected readonly IConfiguration _configuration;

    public StartupTool(
      IConfiguration configuration
    ) {
      _configuration = configuration;
    }

    public void ConfigureServices(
      IServiceCollection services
    ) {

      services.AddLogging();

      services.AddDataServicesApiSdk(_configuration);

      services.AddAutoMapper(typeof(InTouch.DataServicesClient.DataServicesClientRegistry));

      services.AddHostedService<CommonHostService>();

      ConfigureAdditionalServices(
        _configuration,
        services
      );

    }

    /// <summary>
    /// Left empty, so no middleware is added to the request pipeline.
    /// </summary>
    public void Configure(
      IApplicationBuilder app,
      IWebHostEnvironment env
    ) {

    }

    /// <summary>
    /// Called last in ConfigureServices, after the shared services are already in the collection.
    /// </summary>
    protected abstract void ConfigureAdditionalServices(
      IConfiguration configuration,
      IServiceCollection services
    );

  }

}
