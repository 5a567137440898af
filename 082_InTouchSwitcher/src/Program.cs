/*
 * Builds and runs a web host whose StructureMap container is assembled here. The Switcher startup
 * registers a hosted worker that performs one staging run and then stops the host.
 */
using Files.Sdk.Installation;
using Flow.Reactive.StructureMap;
using InTouch.DataServicesClient;
using InTouch.OperatingSystem;
using InTouch.Switcher;
using InTouch.StructureMap;
using InTouch.TaskScheduling;
using StructureMap;

await Host.CreateDefaultBuilder(args)
    .ConfigureWebHostDefaults(webBuilder => { webBuilder.UseStartup<StartupSwitcher>(); })
    .UseServiceProviderFactory<IContainer>(context =>
    {
        var factory = new StructureMapContainerFactory();
        var container = factory.Container;

        InTouchBootstrapper.Scan(container, true, null);

        // StructureMap builds with the widest constructor, and Kestrel's memory pool factory has one
        // taking the clock that ASP.NET Core leaves unregistered.
        container.Configure(cfg => cfg.For<TimeProvider>().Use(TimeProvider.System));

        ((Container)container).AttachFlow(
            ("TaskScheduling", typeof(ScheduleTaskAsBuiltInAdminCommand).Assembly),
            ("OperatingSystem", typeof(OperatingSystemRegistry).Assembly));

        container.InstallFilesSdk();

        container.Configure(cfg => { cfg.AddRegistry<DataServicesClientRegistry>(); });

        return factory;
    })
    .Build()
    .RunAsync();

// The worker stores its result in Environment.ExitCode before stopping the host, so once RunAsync
// returns this value becomes the process exit code.
return Environment.ExitCode;
