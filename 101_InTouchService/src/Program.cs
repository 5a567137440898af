/*
 * Entry point that picks a run mode from the command-line verb, builds a host for it, runs it
 * until shutdown and returns the exit code. The parsed options choose a startup class and go to
 * Create. Create builds a Windows-service-capable web host whose services come from a StructureMap
 * container, filled by the bootstrapper, the flow assemblies and the files SDK. Exit codes pass
 * through Environment.ExitCode: the argument-error path and StopApplication set it, and Main
 * returns whatever it holds once the host ends.
 */
using CommandLine;
using Files.Sdk.Installation;
using Flow.Reactive.StructureMap;
using InTouch.Configurations;
using InTouch.Configurations.Host;
using InTouch.Configurations.Host.Expunge;
using InTouch.Configurations.Host.Repair;
using InTouch.Configurations.Host.Service;
using InTouch.Configurations.Host.Setup;
using InTouch.Configurations.Host.SetupAsAdmin;
using InTouch.Logging;
using InTouch.OperatingSystem;
using InTouch.Service.Host.Expunge;
using InTouch.Service.Host.Repair;
using InTouch.Service.Host.Setup;
using InTouch.Service.Host.SetupAsAdmin;
using LoggingRegistry = InTouch.Service.Registry.LoggingRegistry;
using InTouch.Service.Host.WindowsService;
using InTouch.StructureMap;
using InTouch.TaskScheduling;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using StructureMap;
using System.Reflection;
using System.Security.Principal;
using InTouch.Service.Host;

#pragma warning disable CA1416 // Проверка совместимости платформы

namespace InTouch.Service {

  public static partial class Program {

    public static async Task<int> Main(string[] args) {
      // Writes unhandled exceptions to the console so they are visible even outside the host's
      // logging.
      AppDomain.CurrentDomain.UnhandledException += (_, exceptionArgs) => {
        Console.WriteLine(exceptionArgs.ExceptionObject);
      };

      var result = new Parser(cfg => {
        cfg.AutoHelp = false;
      }).ParseArguments<InTouch.Configurations.Host.Setup.SetupOptions, InTouch.Configurations.Host.Repair.RepairOptions, InTouch.Configurations.Host.Expunge.ExpungeOptions, InTouch.Configurations.Host.SetupAsAdmin.SetupAsAdminOptions, InTouch.Configurations.Host.Service.ServiceOptions>(args);
      IHost host = null;

      // Each lambda receives only its own options type, matched by the order of these type
      // arguments. That order differs from the ParseArguments list without effect. The host is
      // captured by assignment, and MapResult's own return value is ignored.
      result.MapResult<InTouch.Configurations.Host.Setup.SetupOptions, InTouch.Configurations.Host.SetupAsAdmin.SetupAsAdminOptions, InTouch.Configurations.Host.Repair.RepairOptions, InTouch.Configurations.Host.Expunge.ExpungeOptions, InTouch.Configurations.Host.Service.ServiceOptions, IHost>(
        opts => host = Create<StartupSetup>(opts),
        opts => host = Create<StartupSetupAsAdmin>(opts),
        opts => host = Create<StartupRepair>(opts),
        opts => host = Create<StartupExpunge>(opts),
        opts => host = Create<StartupService>(opts),
        errors => {
          Console.WriteLine("Arguments are not recognized");
          Environment.ExitCode = -1;
          return null;
        }
      );

      // A null host means the arguments were not recognized, so the -1 set above is returned
      // without starting anything.
      if (host == null) {
        return Environment.ExitCode;
      }

      // Runs until the host stops; the code returned afterwards is the one StopApplication stored,
      // or 0 if nothing set it.
      try {
        await host.RunAsync();
      } catch (TaskCanceledException) {
        // Cancellation exceptions shouldn't be logged.
      }

      return Environment.ExitCode;
    }

    public static void StopApplication(
      this IHostApplicationLifetime lifetime,
      int exitCode = 0
    ) {
      // Set before stopping so the code is already in place when RunAsync returns in Main.
      Environment.ExitCode = exitCode;
      lifetime.StopApplication();
    }

    #region internal

    private static IHost Create<TStartup>(
        InTouchOptions? options = null
      ) where TStartup : class {
      // Runs before the builder reads environment variables, so a machine-level override decides
      // the environment name.
      OverrideDotNetEnvironmentUserByMachineValue();
      return Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
        .UseWindowsService()
         .ConfigureWebHostDefaults(webBuilder => {
           webBuilder.UseStartup<TStartup>();
         })
         .UseServiceProviderFactory(ctx => {
           var factory = new StructureMapContainerFactory();
           var container = factory.Container;
           InTouchBootstrapper.Scan(
             container,
             true,
             (attachConsoleLogger) => new LoggingRegistry(attachConsoleLogger)
           );

           // StructureMap builds with the widest constructor, and Kestrel's memory pool factory has one
           // taking the clock that ASP.NET Core leaves unregistered.
           container.Configure(cfg => cfg.For<TimeProvider>().Use(TimeProvider.System));

           // Main always passes parsed options; the same instance is registered as InTouchOptions
           // and offered to AddServiceOptions for all five option types.
           if (options != null) {

             container.Configure(cfg => {
               cfg.For<InTouchOptions>().Use(options).Singleton();
               AddServiceOptions<ExpungeOptions>(cfg, options);
               AddServiceOptions<RepairOptions>(cfg, options);
               AddServiceOptions<ServiceOptions>(cfg, options);
               AddServiceOptions<SetupOptions>(cfg, options);
               AddServiceOptions<SetupAsAdminOptions>(cfg, options);
             });
           }

           ((Container)container).AttachFlow(
             ("TaskScheduling", typeof(ScheduleTaskAsBuiltInAdminCommand).Assembly),
             ("OperatingSystem", typeof(OperatingSystemRegistry).Assembly),
             ("Store", Assembly.GetEntryAssembly()),
             ("Library", Assembly.GetEntryAssembly())
           );

           container.InstallFilesSdk();

           return factory;
         })
         .Build();
    }

    /// <summary>
    /// Copies a non-blank machine-level DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE into both
    /// environment-name variables for this process only, so user-level values are ignored and
    /// BootHostedService logs the overriding name.
    /// </summary>
    static void OverrideDotNetEnvironmentUserByMachineValue() {
      var dotNetEnvironmentOverrideUserByMachineValue = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE", EnvironmentVariableTarget.Machine);
      if (!string.IsNullOrWhiteSpace(dotNetEnvironmentOverrideUserByMachineValue)) {
        Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", dotNetEnvironmentOverrideUserByMachineValue);
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", dotNetEnvironmentOverrideUserByMachineValue);
      }
    }

    #endregion

  }

}
