/*
 * Registers logging, the data services SDK, AutoMapper profiles, and installers from the data
 * services client assembly, then adds the worker that does the actual run.
 */
using InTouch.DataServicesClient;
using InTouch.DataServicesV2.Api.Sdk.Registration;
using InTouch.StructureMap.Installers;

namespace InTouch.Switcher;

internal class StartupSwitcher
{
    private readonly IConfiguration _configuration;

    public StartupSwitcher(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddLogging();
        services.AddDataServicesApiSdk(_configuration);
        services.AddAutoMapper(typeof(DataServicesClientRegistry));
        services.InstallServicesInAssembly(_configuration, typeof(DataServicesClientRegistry).Assembly);
        services.AddHostedService<SwitcherWorker>();
    }

    /// <summary>
    /// No middleware is added to the request pipeline.
    /// </summary>
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
    }
}
