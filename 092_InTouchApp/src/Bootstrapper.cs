/*
 * Builds the StructureMap container for a Caliburn.Micro WPF shell, then answers Caliburn's
 * service lookups, property injection and assembly discovery from it. Configure runs in stages. It
 * first settles the environment name. It then builds a container from scanned registries, the two
 * module bootstrappers and an IConfiguration read from JSON, and uses that configuration to add
 * Microsoft DI services, the flow registries and the sagas. Only after all of that is the static
 * Container set, and GetInstance, GetAllInstances, BuildUp and notification activation all rely on
 * it. The other overrides decide whether a second launch keeps loading, pass a later launch's
 * arguments to the shell, and dispose the container on exit.
 */
namespace InTouch.App
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using VELNONOR.AppDiagnostics.SupportData.Api.Services;
    using VELNONOR.Shell;
    using VELNONOR.Shell.Notifications.NotificationActivator;
    using VELNONOR.Shell.Services;
    using VELNONOR.Utils;
    using global::Flow.Reactive;
    using global::Flow.Reactive.StructureMap;
    using Velnonor.Logging;
    using global::InTouch.App.Configs;
    using global::InTouch.App.Configs.Extensions;
    using global::InTouch.App.Configs.Helpers;
    using global::InTouch.App.Flow.ElevatedUpdates.Services;
    using global::InTouch.App.Flow.Presentation.MainPage.Sagas;
    using global::InTouch.App.Helpers;
    using global::InTouch.App.Services.Shell.SystemTray;
    using global::InTouch.App.ViewModels;
    using global::InTouch.Client;
    using global::InTouch.Configurations.Client.Attributes;
    using global::InTouch.Configurations.Client.Models.Enums;
    using global::InTouch.DataServicesClient;
    using global::InTouch.Logging;
    using global::InTouch.OperatingSystem;
    using global::InTouch.ServiceMonitor;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using StructureMap;
    using StructureMap.Graph;

    [ExcludeFromCodeCoverage]
    public class Bootstrapper : Bootstrapper<IShell>
    {
        /// <summary>
        /// Assigned at the end of Configure; OnUnhandledException and OnSecondInstanceInvoked log
        /// through it and expect Configure to have run.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Disposed in OnExit before the container, inside the finally block.
        /// </summary>
        private readonly CompositeDisposable _properties = new CompositeDisposable();

        public Bootstrapper()
        {
            // Sets the inherited Lifetime to InstanceMode.Single. The base bootstrapper applies
            // this mode when another instance is found, together with the already-running
            // overrides below.
            Lifetime = InstanceMode.Single;
        }

        /// <summary>
        /// Static so that code without the bootstrapper instance, such as the notification
        /// activator, can resolve services; it stays null until Configure finishes.
        /// </summary>
        public static IContainer Container { get; set; }

        protected override void Configure()
        {
            // Must run before the container is built, because the configuration step below reads
            // DOTNET_ENVIRONMENT to pick the extra settings file.
            OverrideDotNetEnvironmentUserByMachineValue();

            // Using StructureMap see: https://documentation.help/StructureMap/c8c3fc7c-4d53-4dd2-8cc6-8e8b07692ff2.htm
            var container = new Container(cfg =>
            {
                cfg.AddRegistry(new LoggingRegistry());
                cfg.AddRegistry<OperatingSystemRegistry>();
                // Scans every assembly and executable in the application base directory, limited
                // to the namespace named by the service short-name convention, and adds each
                // StructureMap registry found there.
                cfg.Scan(_ =>
                {
                    _.IncludeNamespace(global::InTouch.Conventions.InTouchService.ShortName);
                    _.AssembliesAndExecutablesFromApplicationBaseDirectory();
                    _.LookForRegistries();
                });

                // These nested adapters turn each client module's RegisterSingleton and
                // RegisterTransient calls into registrations on this same configuration
                // expression.
                new InTouchClientBootstrapper(cfg).RegisterTypes();
                new InTouchConfigurationsClientBootstrapper(cfg).RegisterTypes();

                string environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");

                // AddJsonFile without the optional flag makes the file required, so a missing
                // appsettings.json fails when Build runs.
                IConfigurationBuilder configurationBuilder = new ConfigurationBuilder()
                    .AddJsonFile("appsettings.json");
                if (!string.IsNullOrWhiteSpace(environment))
                {
                    // The name is lowercased and its file is added after the base file, so its
                    // keys override matching ones; for example "Staging" loads
                    // appsettings.staging.json, which must also exist.
                    configurationBuilder.AddJsonFile("appsettings." + environment.ToLower() + ".json");
                }

                // Registered as a singleton so the lookup just below and every later consumer
                // share the one built configuration.
                cfg.For<IConfiguration>().Use(configurationBuilder.Build()).Singleton();
            });

            // Resolved between the two Configure calls because the Microsoft DI registrations
            // below need these values to bind HelpUrlsConfiguration and install the data services
            // client.
            IConfiguration configuration = container.GetInstance<IConfiguration>();

            container.Configure(cfg =>
            {
                // A Microsoft ServiceCollection is filled first so extension methods written for
                // it can be used; Populate then copies those registrations into StructureMap.
                IServiceCollection services = new ServiceCollection();
                services.AddConfigurationOfT<HelpUrlsConfiguration>(configuration);
                // add distributed memory cache
                services.AddDistributedMemoryCache();
                new DataServicesApiSdkInstaller().InstallServices(services, configuration);

                // populate DI services to StructureMap
                cfg.Populate(services);
            });

            // Flow registries, sagas and the log folder registration go into the already built
            // container before it is published through the static property.
            AttachFlow(container);
            AttachSagas(container);
            RegisterLogsFolderPathForInTouch();

            // Published only now, so lookups through the Caliburn overrides see the complete set
            // of registrations.
            Container = container;
            _logger = Container.GetInstance<ILogger>();
            // If CommandLineArguments is null the join falls back to one empty string, so the
            // message ends right after "app args"; otherwise each argument appears as "name =
            // value", comma separated.
            _logger.Debug("Bootstrapper instance with app args " + string.Join(", ", CommandLineArguments?.Arguments.Select(argument => $"{argument.Name} = {argument.Value}") ?? new[] { string.Empty }));
        }

        /// <summary>
        /// Lets a machine-wide variable force the environment. When
        /// DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE is set at machine scope, its value is copied
        /// into DOTNET_ENVIRONMENT and ASPNETCORE_ENVIRONMENT for this process only; an empty or
        /// whitespace value leaves both untouched.
        /// </summary>
        private void OverrideDotNetEnvironmentUserByMachineValue()
        {
            string environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE", EnvironmentVariableTarget.Machine);
            if (!string.IsNullOrWhiteSpace(environment))
            {
                Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", environment);
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", environment);
            }
        }

        /// <summary>
        /// Adds the flow registries, then attaches each named flow together with the assembly that
        /// holds its types. Six flows use the entry assembly; the other three use the assembly of
        /// their registry.
        /// </summary>
        private static void AttachFlow(Container container)
        {
            container.Configure(cfg =>
            {
                cfg
                    .AddRegistry<ElevatedUpdatesRegistry>();

                cfg
                    .AddRegistry<OperatingSystemRegistry>();

                cfg
                    .AddRegistry<ServiceMonitorRegistry>();

                cfg
                    .AddRegistry<Presentation.MainPage.Services.MainPageRegistry>();

                cfg
                    .AddRegistry<Catalog.Services.CatalogRegistry>();

                cfg
                    .AddRegistry<Operations.Services.OperationsRegistry>();
            });

            container
                .AttachFlow(
                    ("Tray", Assembly.GetEntryAssembly()),
                    ("Status", Assembly.GetEntryAssembly()),
                    ("Translation", Assembly.GetEntryAssembly()),
                    ("ElevatedUpdates", typeof(ElevatedUpdatesRegistry).Assembly),
                    ("OperatingSystem", typeof(OperatingSystemRegistry).Assembly),
                    ("WindowsServices", typeof(ServiceMonitorRegistry).Assembly),
                    ("Presentation.MainPage", Assembly.GetEntryAssembly()),
                    ("Catalog", Assembly.GetEntryAssembly()),
                    ("Operations", Assembly.GetEntryAssembly()));
        }

        /// <summary>
        /// Each call adds one more ISaga registration as a singleton, so GetAllInstances for ISaga
        /// yields all four sagas.
        /// </summary>
        private static void AttachSagas(IContainer container)
        {
            container.Configure(cfg => cfg.For<ISaga>().Use<FlowUnhandledExceptionSaga>().Singleton());
            container.Configure(cfg => cfg.For<ISaga>().Use<TileViewModelFactorySaga>().Singleton());
            container.Configure(cfg => cfg.For<ISaga>().Use<ChannelSelectionSaga>().Singleton());
            container.Configure(cfg => cfg.For<ISaga>().Use<UpdateBuildVersionSaga>().Singleton());
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Only top-level InTouch* and VELNONOR* dll or exe files next to this assembly are scanned
            // by Caliburn for views and view models.
            string baseDirectory = Path.GetDirectoryName(GetType().Assembly.Location) ?? throw new Exception("Couldn't infer running application directory name.");

            // The union loads a path matched by both patterns only once. The extension filter
            // drops companions such as .pdb or .config files, and each remaining file is loaded
            // with Assembly.LoadFrom as the sequence is enumerated.
            return Directory.GetFiles(baseDirectory, "InTouch*.*", SearchOption.TopDirectoryOnly)
                .Union(Directory.GetFiles(baseDirectory, "VELNONOR*.*", SearchOption.TopDirectoryOnly))
                .Where(x => x.EndsWith("dll", StringComparison.OrdinalIgnoreCase) || x.EndsWith("exe", StringComparison.OrdinalIgnoreCase))
                .Select(Assembly.LoadFrom);
        }

        /// <summary>
        /// Resolves one service for Caliburn. When no type is given, the key is read as a type
        /// name; a keyed registration is then tried before the default one, and if both miss the
        /// lookup throws instead of returning null. For example, a null service with an empty key
        /// throws at once.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            if (service == null)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    throw new ArgumentException("Could not locate any instances of contract.");
                }

                service = Type.GetType(key);
            }

            object instance = null;
            if (key != null)
            {
                instance = Container.TryGetInstance(service, key);
            }

            if (instance == null)
            {
                instance = Container.TryGetInstance(service);
            }

            if (instance == null)
            {
                throw new ArgumentException("Could not locate any instances of contract.");
            }

            return instance;
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // StructureMap returns every registration of the service type, not just the default.
            return Container.GetAllInstances(service).Cast<object>();
        }

        /// <summary>
        /// Lets StructureMap fill the settable dependencies of an object Caliburn created outside
        /// the container.
        /// </summary>
        protected override void BuildUp(object instance)
        {
            Container.BuildUp(instance);
        }

        /// <summary>
        /// Logged as fatal before the base handling runs, so the exception is recorded whatever the
        /// base does next.
        /// </summary>
        protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.LogBootstrapFatal("Unhandled bubbling exception", e.Exception);
            base.OnUnhandledException(sender, e);
        }

        /// <summary>
        /// A launch that finds another instance already running keeps loading only when started
        /// with the "updated" argument; any other such launch stops.
        /// </summary>
        protected override void OnMachineInstanceAlreadyRunning(out bool continueLoading)
        {
            continueLoading = IsUpdatingClient();
        }

        protected override void OnUserInstanceAlreadyRunning(out bool continueLoading)
        {
            continueLoading = IsUpdatingClient();
        }

        /// <summary>
        /// Handles the arguments of a later launch on the UI dispatcher, because it touches the
        /// shell window. "quit" or "updated" calls Quit, "settings" toggles the info panel, and the
        /// main window is opened unless it is already open.
        /// </summary>
        protected override void OnSecondInstanceInvoked(CommandLineArguments args)
        {
            _logger.Debug("Bootstrapper SECOND instance invoked with app args " + string.Join(", ", CommandLineArguments.Arguments.Select(argument => argument.Name + " = " + argument.Value)));
            Application.Dispatcher?.Invoke(new Action(() =>
            {
                // Handle commandline option to quit/update
                bool quitRequested = args.Arguments.FirstOrDefault(a => a.Name == "quit") != null;
                bool updateRequested = args.Arguments.FirstOrDefault(a => a.Name == "updated") != null;
                if (quitRequested || updateRequested)
                {
                    _logger.Debug($"Quitting due to args; quitRequested: {quitRequested}; updateRequested: {updateRequested}");
                    Quit();
                }

                // Handle commandline option to show settings view
                bool showSettings = args.Arguments.FirstOrDefault(a => a.Name == "settings") != null;
                IShell shell = GetInstance<IShell>();
                if (showSettings)
                {
                    shell.ToggleInfoPanel();
                }

                // No need to show the main window when already opened
                if (shell.IsWindowOpened)
                {
                    return;
                }

                shell.OpenWindow();
            }));
        }

        /// <summary>
        /// Uses the assembly's type library GUID, formatted with the invariant culture, so every
        /// launch of the same entry assembly produces the same id.
        /// </summary>
        protected override string GetApplicationGlobalInstanceId(Assembly entryAssembly)
        {
            Guid appGuid = Marshal.GetTypeLibGuidForAssembly(entryAssembly);
            return string.Format(CultureInfo.InvariantCulture, "{0}", appGuid);
        }

        /// <summary>
        /// The finally block disposes even if the base exit handling throws; the container goes
        /// last, and the cast skips disposal when the container is not IDisposable.
        /// </summary>
        protected override void OnExit(object sender, EventArgs e)
        {
            try
            {
                base.OnExit(sender, e);
            }
            finally
            {
                _properties?.Dispose();
                (Container as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Logs through the static Log facade because it runs inside Configure before _logger is
        /// assigned. A failed registration is only logged as a warning, and startup continues.
        /// </summary>
        private void RegisterLogsFolderPathForInTouch()
        {
            string entryTarget = "InTouch";
            string logsFolder = global::InTouch.Conventions.InTouchEnvironment.LogsFolder.FullName;
            if (LogsFolderInfoApi.Instance().RegisterLogFolderPath(entryTarget, logsFolder))
            {
                Log.For(typeof(Bootstrapper)).Debug($"Registered Log Folder Path for {entryTarget} - [{logsFolder}]");
            }
            else
            {
                Log.For(typeof(Bootstrapper)).Warn($"Could not register Log Folder Path for {entryTarget}");
            }
        }

        /// <summary>
        /// Looks at this process's own arguments, not those of the instance already running.
        /// </summary>
        private bool IsUpdatingClient()
        {
            return CommandLineArguments.Arguments.Any(a => a.Name == "updated");
        }

        /// <summary>
        /// Maps the client module's registration calls onto StructureMap; the instance overloads
        /// register a lambda that returns the captured object.
        /// </summary>
        private class InTouchClientBootstrapper : ModuleBootstrapper<ConfigurationExpression>
        {
            public InTouchClientBootstrapper(ConfigurationExpression container)
                : base(container)
            {
            }

            protected override void RegisterSingleton<TFrom, TTo>()
            {
                Container.For<TFrom>().Use<TTo>().Singleton();
            }

            protected override void RegisterSingleton<TFrom, TTo>(TTo instance)
            {
                Container.For<TFrom>().Use(() => instance).Singleton();
            }

            protected override void RegisterTransient<TFrom, TTo>()
            {
                Container.For<TFrom>().Use<TTo>().Transient();
            }

            protected override void RegisterTransient<TFrom, TTo>(TTo instance)
            {
                // Although registered as transient, the lambda returns the same captured object on
                // every resolve.
                Container.For<TFrom>().Use(() => instance).Transient();
            }
        }

        /// <summary>
        /// Same mapping for the configurations client module, covering its type-based singleton and
        /// instance-based transient calls.
        /// </summary>
        private class InTouchConfigurationsClientBootstrapper : Configurations.Client.ModuleBootstrapper<ConfigurationExpression>
        {
            public InTouchConfigurationsClientBootstrapper(ConfigurationExpression container)
                : base(container)
            {
            }

            protected override void RegisterSingleton<TFrom, TTo>()
            {
                Container.For<TFrom>().Use<TTo>().Singleton();
            }

            protected override void RegisterTransient<TFrom, TTo>(TTo instance)
            {
                Container.For<TFrom>().Use(() => instance).Transient();
            }
        }
    }
}
