/*
 * Boots the WPF tray application and decides how this process relates to other copies of the same
 * executable. Startup builds the configuration and the StructureMap container first, because the
 * logger and the AppIpcManager both come from it. Command-line flags then either send a message to
 * a running copy and exit, or let this process become the main instance. A main instance reads the
 * OS version and theme, shows the main window, adds a tray icon, refreshes the jump list and then
 * starts the IPC server, whose messages are handled on the UI thread. Closing the window only
 * hides it, and OnExit stops IPC and removes the tray icon.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using VELNONOR.Presentation;
using Velnonor.Logging;
using Flow.Reactive.Sagas;
using Flow.Reactive.StructureMap;
using InTouch.App.Configs;
using InTouch.App.Configs.Extensions;
using InTouch.App.Flow.ElevatedUpdates.Services;
using InTouch.App.Flow.Presentation.MainPage.Sagas;
using InTouch.App.Services.Shell;
using InTouch.App.Services.Shell.JumpLists;
using InTouch.App.Shell;
using InTouch.App.ViewModels;
using InTouch.Conventions;
using InTouch.DataServicesClient;
using InTouch.DataServicesV2.Api.Sdk.Registration;
using InTouch.Logging;
using InTouch.MediatR;
using InTouch.OperatingSystem;
using InTouch.OperatingSystem.Services.OSscanner;
using InTouch.ServiceMonitor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using StructureMap;
using StructureMap.TypeRules;

namespace InTouch.App
{
    /// <summary>
    /// WPF application object that is also disposable; OnExit calls Dispose to release the IPC
    /// server and the tray icon.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class App : Application, IDisposable
    {
        /// <summary>
        /// Messages sent through AppIpcManager from a short-lived copy to the running one;
        /// Ipc_MessageReceived matches these exact strings, so sender and receiver must share these
        /// constants.
        /// </summary>
        private const string InTouchQuitMessage = "InTouch:Quit";
        private const string InTouchShowSettingsMessage = "InTouch:ShowSettings";
        private const string InTouchShowWindowMessage = "InTouch:ShowWindow";

        /// <summary>
        /// Null until BuildServiceProvider resolves it from the container, which is why OnStartup
        /// builds the container before its first log call.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Longest wait for a client send; for the quit message, a send that fails within this time
        /// leads to killing the other processes.
        /// </summary>
        private readonly TimeSpan _ipcTimeout = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Set only in OnExit; while it is false, MainWindow_Closing cancels the close and hides
        /// the window.
        /// </summary>
        private bool _isExit;

        /// <summary>
        /// Set during startup and reachable through the App instance; NotifyIcon stays null when
        /// the tray icon resource is missing.
        /// </summary>
        public StructureMap.Container Container { get; private set; }
        public System.Windows.Forms.NotifyIcon NotifyIcon { get; private set; }
        public IConfiguration Configuration { get; private set; }
        public WinVersion WinVersion { get; private set; }
        public InTouch.OperatingSystem.Services.OSscanner.ThemeMode ThemeMode { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            string appVersion = InTouch.Conventions.VersionParser.GetVersionFromAppPathOrFileInfo(null);
            // Must run before any logging or flag handling, since both _logger and the IPC manager
            // are resolved from the container.
            BuildServiceProvider();
            _logger.Info($"InTouch [{appVersion}] started with arguments [{string.Join(" ", e.Args)}]");

            // Flags are checked in this order and the first match wins, so arguments "--quit
            // --settings" only quit other copies; every flag branch except "--updated" shuts this
            // process down.
            if (e.Args.Contains("--launch"))
            {
                // The spawned copy gets "--updated", so it closes the running copies and takes
                // over while this process exits.
                StartAnotherInstance();
                Shutdown();
                return;
            }

            if (e.Args.Contains("--quit"))
            {
                QuitOtherInstances(_ipcTimeout);
                Shutdown();
                return;
            }

            if (e.Args.Contains("--settings"))
            {
                SendShowSettingsMessage();
                Shutdown();
                return;
            }

            // Stops whatever is already running and then becomes the main instance in this process
            // instead of forwarding to it.
            if (e.Args.Contains("--updated"))
            {
                QuitOtherInstances(_ipcTimeout);
                RunNewInstance();
                return;
            }

            // With no flag, a second copy asks the first one to show its window instead of opening
            // a second UI.
            if (IsAlreadyRunning())
            {
                BringCurrentToTop();
                Shutdown();
            }
            else
            {
                RunNewInstance();
            }
        }

        private void StartAnotherInstance()
        {
            Process.Start(new ProcessStartInfo(System.Windows.Forms.Application.ExecutablePath, "--updated"));
        }

        /// <summary>
        /// ClientSendMessage returning false means the quit message was not delivered within the
        /// timeout, and then the other processes are killed.
        /// </summary>
        private void QuitOtherInstances(TimeSpan timeout)
        {
            var ipcManager = Container.GetInstance<AppIpcManager>();
            _logger.Info("Waiting for other instances to close.");

            if (!ipcManager.ClientSendMessage(InTouchQuitMessage, timeout))
            {
                KillOtherInstances();
            }
        }

        private void KillOtherInstances()
        {
            _logger.Info("Forcing other instances to close.");

            // Processes are matched by the assembly file name without extension, so any process
            // started from an executable of that name matches; only the current process is
            // skipped, by id.
            string appName = Path.GetFileNameWithoutExtension(typeof(App).Assembly.Location);
            Process[] processes = Process.GetProcessesByName(appName);
            Process current = Process.GetCurrentProcess();

            foreach (var process in processes)
            {
                if (process.Id != current.Id)
                {
                    process.Kill();
                    _logger.Warn("Terminated process [{id}]", process.Id);
                }
            }
        }

        private void SendShowSettingsMessage()
        {
            // The result of the send is ignored, so when no copy answers within the timeout this
            // process just exits.
            Container.GetInstance<AppIpcManager>().ClientSendMessage(InTouchShowSettingsMessage, _ipcTimeout);
        }

        private void BringCurrentToTop()
        {
            Container.GetInstance<AppIpcManager>().ClientSendMessage(InTouchShowWindowMessage, _ipcTimeout);
        }

        /// <summary>
        /// More than one process with this assembly's file name means another copy exists besides
        /// this one; being static, it works without the container.
        /// </summary>
        private static bool IsAlreadyRunning()
        {
            string appName = Path.GetFileNameWithoutExtension(typeof(App).GetAssembly().Location);
            return Process.GetProcessesByName(appName).Length > 1;
        }

        private void RunNewInstance()
        {
            // Handle exceptions.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Order matters: the scanned ThemeMode picks the tray icon resource in
            // CreateNotificationIcon, and the IPC server starts last, after MainWindow exists for
            // the show-window messages.
            UpdateOsInfo();
            ThemeManager.ApplyTheme(this, "techblue");
            CreateAndShowMainWindow();
            CreateNotificationIcon();
            UpdateJumpList();

            // Start listening for IPC commands.
            StartIpcServer();
        }

        private void UpdateJumpList()
        {
            Container.GetInstance<IJumpListController>().RefreshJumpList();
        }

        private void StartIpcServer()
        {
            var ipcManager = Container.GetInstance<AppIpcManager>();

            // The handler is attached before StartServer, so messages received once the server
            // runs always have a handler.
            ipcManager.MessageReceived += Ipc_MessageReceived;
            ipcManager.StartServer();
        }

        /// <summary>
        /// Each case runs its work through Dispatcher.Invoke before touching the window or
        /// Application state; any other message string is ignored.
        /// </summary>
        private void Ipc_MessageReceived(object sender, IpcEventArgs e)
        {
            switch (e.Message)
            {
                case InTouchQuitMessage:
                    Dispatcher.Invoke(Shutdown);
                    break;

                case InTouchShowSettingsMessage:
                    // Toggles the info panel only when the DataContext is a MainViewModel, then
                    // brings the window forward.
                    Dispatcher.Invoke(() =>
                    {
                        (MainWindow.DataContext as MainViewModel)?.ToggleInfoPanel();
                        ShowMainWindow();
                    });
                    break;

                case InTouchShowWindowMessage:
                    Dispatcher.Invoke(ShowMainWindow);
                    break;
            }
        }

        /// <summary>
        /// Logs the exception, shuts down when the runtime is not already terminating, and then
        /// always launches a new process from the running executable.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // When ExceptionObject is not an Exception, the cast gives null and null is what gets
            // logged.
            _logger.Error(e.ExceptionObject as Exception);

            if (!e.IsTerminating)
            {
                Shutdown();
            }

            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
        }

        private void UpdateOsInfo()
        {
            var scanner = Container.GetInstance<IOSInfoScanner>();
            WinVersion = scanner.ScanWindowsVersion();
            ThemeMode = scanner.ScanTheme();
        }

        /// <summary>
        /// A non-blank machine-level value replaces DOTNET_ENVIRONMENT and ASPNETCORE_ENVIRONMENT
        /// for this process only, overriding user-level values; a machine value of "Staging" makes
        /// GetConfiguration load appsettings.staging.json.
        /// </summary>
        private static void OverrideDotNetEnvironmentUserByMachineValue()
        {
            string value = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE", EnvironmentVariableTarget.Machine);

            if (!string.IsNullOrWhiteSpace(value))
            {
                Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", value);
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", value);
            }
        }

        /// <summary>
        /// Configuration is built first because ConfigureContainer registers it as a singleton and
        /// the API SDK registration reads it; the logger can only be resolved once the container
        /// exists.
        /// </summary>
        private void BuildServiceProvider()
        {
            Configuration = GetConfiguration();

            var services = new ServiceCollection();

            services.AddConfigurationOfT<HelpUrlsConfiguration>(Configuration);
            services.AddDistributedMemoryCache();
            services.AddDataServicesApiSdk(Configuration);
            services.AddAutoMapper(typeof(DataServicesClientRegistry));
            // As a singleton, this one manager is shared by every GetInstance call in this class,
            // so StopIpc stops the same server that StartIpcServer started.
            services.AddSingleton<AppIpcManager>();

            ConfigureContainer(services);

            _logger = Container.GetInstance<ILogger>();
        }

        /// <summary>
        /// Both JSON files are added as required, so a missing one makes Build throw; the
        /// environment name is lower-cased, so "Development" loads appsettings.development.json.
        /// </summary>
        private static IConfiguration GetConfiguration()
        {
            OverrideDotNetEnvironmentUserByMachineValue();

            string environmentName = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
            var config = new ConfigurationBuilder()
                .AddJsonFile("appsettings.json");

            if (!string.IsNullOrWhiteSpace(environmentName))
            {
                config.AddJsonFile("appsettings." + environmentName.ToLower() + ".json");
            }

            return config.Build();
        }

        [Obsolete]
        private void ConfigureContainer(ServiceCollection services)
        {
            Container = new();

            // Order inside the block: explicit registries, a scan of the application base
            // directory for registries in the InTouchService.ShortName namespace, the two
            // bootstrappers, IConfiguration, the ServiceCollection entries through Populate, then
            // the view models and sagas.
            Container.Configure(cfg =>
            {
                cfg.AddRegistry(new LoggingRegistry(ignoreInstalledUwpValidation: false));
                cfg.AddRegistry<OperatingSystemRegistry>();
                cfg.AddRegistry<MediatRRegistry>();
                cfg.AddRegistry<ShellRegistry>();

                cfg.Scan(scanner =>
                {
                    scanner.IncludeNamespace(InTouchService.ShortName);
                    scanner.AssembliesAndExecutablesFromApplicationBaseDirectory();
                    scanner.LookForRegistries();
                });

                new InTouchClientBootstrapper(cfg).RegisterTypes();
                new InTouchConfigurationsClientBootstrapper(cfg).RegisterTypes();
                cfg.For<IConfiguration>().Use(Configuration).Singleton();

                cfg.Populate(services);

                cfg.For<IBlockingMessageViewModel>().Use<ShutdownViewModel>();
                cfg.For<IBlockingMessageViewModel>().Use<HealingEnableViewModel>();

                cfg.For<ISaga>().Use<FlowUnhandledExceptionSaga>().Singleton();
                cfg.For<ISaga>().Use<TileViewModelFactorySaga>().Singleton();
                cfg.For<ISaga>().Use<ChannelSelectionSaga>().Singleton();
                cfg.For<ISaga>().Use<UpdateBuildVersionSaga>().Singleton();
            });

            // Runs after Configure so the flows attach to a fully built container; each flow name
            // is paired with the assembly holding its types.
            Container.AttachFlow(
                ("Tray", Assembly.GetEntryAssembly()),
                ("Status", Assembly.GetEntryAssembly()),
                ("Translation", Assembly.GetEntryAssembly()),
                ("ElevatedUpdates", typeof(ElevatedUpdatesRegistry).Assembly),
                (nameof(OperatingSystem), typeof(OperatingSystemRegistry).Assembly),
                ("WindowsServices", typeof(ServiceMonitorRegistry).Assembly),
                ("Presentation.MainPage", Assembly.GetEntryAssembly()),
                ("Catalog", Assembly.GetEntryAssembly()),
                ("Operations", Assembly.GetEntryAssembly()));
        }

        /// <summary>
        /// The title is just the application name in Prod; for any other target environment, " - "
        /// and the environment value are appended.
        /// </summary>
        private void CreateAndShowMainWindow()
        {
            var env = Container.GetInstance<IApplicationEnvironment>();
            var viewModel = Container.GetInstance<MainViewModel>();

            // Create the view with the view model as the DataContext.
            MainWindow = new Views.MainView
            {
                DataContext = viewModel,
                Title = env.TargetEnvironment == Environments.Prod
                    ? InTouch.App.Properties.Resources.Application_Name
                    : $"{InTouch.App.Properties.Resources.Application_Name} - {env.TargetEnvironment}",
            };

            // Hide the window instead of closing it.
            MainWindow.Closing += MainWindow_Closing;

            MainWindow.Show();
            MainWindow.Activate();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A cancelled close leaves the app running with only the tray icon and the IPC server.
            if (!_isExit)
            {
                e.Cancel = true;
                MainWindow.Hide();
            }
        }

        /// <summary>
        /// Shows and restores the window, then sets Topmost on and off around Activate so it comes
        /// in front of other windows without staying pinned above them.
        /// </summary>
        public void ShowMainWindow()
        {
            if (!MainWindow.IsVisible)
            {
                MainWindow.Show();
            }

            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            MainWindow.Topmost = true;
            MainWindow.Activate();
            MainWindow.Topmost = false;
        }

        private void CreateNotificationIcon()
        {
            // The string form of ThemeMode is spliced into the resource name; with no matching
            // embedded resource, the method logs and returns, and no tray icon is created.
            string iconResourcesName = $"InTouch.App.Resources.Icons.Tray.{ThemeMode}.ok.ico";
            var stream = typeof(App).Assembly.GetManifestResourceStream(iconResourcesName);

            if (stream == null)
            {
                _logger.Error("Can't create notification icon: resource missing.");
                return;
            }

            NotifyIcon = new System.Windows.Forms.NotifyIcon();
            // A left single click, a double click, a balloon click and the Open item all call
            // ShowMainWindow, while Quit calls Shutdown, which leads to OnExit.
            NotifyIcon.MouseClick += (_, args) =>
                                     {
                                         if (args.Button == System.Windows.Forms.MouseButtons.Left)
                                         {
                                             ShowMainWindow();
                                         }
                                     };
            NotifyIcon.DoubleClick += (_, _) => ShowMainWindow();
            NotifyIcon.BalloonTipClicked += (_, _) => ShowMainWindow();
            NotifyIcon.Icon = new System.Drawing.Icon(stream);
            NotifyIcon.Visible = true;
            NotifyIcon.Text = "InTouch";
            NotifyIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            NotifyIcon.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Open", null, (_, _) => ShowMainWindow()));
            NotifyIcon.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem("Quit", null, (_, _) => Shutdown()));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Marks the exit so MainWindow_Closing stops cancelling, then Dispose releases IPC and
            // the tray before the base handler runs.
            _isExit = true;
            _logger.Info("InTouch shutting down");
            Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Hiding before Dispose takes the icon off the notification area; the null check covers an
        /// icon that was never created, and clearing the field turns a repeated call into a no-op.
        /// </summary>
        private void RemoveTrayIcon()
        {
            if (NotifyIcon is not null)
            {
                NotifyIcon.Visible = false;
                NotifyIcon.Dispose();
                NotifyIcon = null;
            }
        }

        private void StopIpc()
        {
            var ipcManager = Container.GetInstance<AppIpcManager>();
            ipcManager?.StopServer();
        }

        /// <summary>
        /// Stops the IPC server before removing the tray icon.
        /// </summary>
        public void Dispose()
        {
            StopIpc();
            RemoveTrayIcon();
        }

        /// <summary>
        /// WPF needs an STA thread; Run starts the message loop and raises OnStartup.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }

        /// <summary>
        /// Maps the client module's registration calls onto StructureMap, with TFrom bound to TTo
        /// in the matching lifecycle. The instance overloads wrap the given object in a lambda, so
        /// even the transient one returns that same object on every resolve.
        /// </summary>
        [Obsolete]
        private class InTouchClientBootstrapper : InTouch.Client.ModuleBootstrapper<StructureMap.ConfigurationExpression>
        {
            public InTouchClientBootstrapper(StructureMap.ConfigurationExpression container) : base(container)
            {
            }

            protected override void RegisterSingleton<TFrom, TTo>()
            {
                Container.For<TFrom>().Singleton().Use<TTo>();
            }

            protected override void RegisterSingleton<TFrom, TTo>(TTo instance)
            {
                Container.For<TFrom>().Singleton().Use(() => instance);
            }

            protected override void RegisterTransient<TFrom, TTo>()
            {
                Container.For<TFrom>().Transient().Use<TTo>();
            }

            protected override void RegisterTransient<TFrom, TTo>(TTo instance)
            {
                Container.For<TFrom>().Transient().Use(() => instance);
            }
        }

        /// <summary>
        /// The same mapping for the configurations client module, covering only the parameterless
        /// singleton and the instance-based transient registrations.
        /// </summary>
        [Obsolete]
        private class InTouchConfigurationsClientBootstrapper : InTouch.Configurations.Client.ModuleBootstrapper<StructureMap.ConfigurationExpression>
        {
            public InTouchConfigurationsClientBootstrapper(StructureMap.ConfigurationExpression container) : base(container)
            {
            }

            protected override void RegisterSingleton<TFrom, TTo>()
            {
                Container.For<TFrom>().Singleton().Use<TTo>();
            }

            protected override void RegisterTransient<TFrom, TTo>(TTo instance)
            {
                Container.For<TFrom>().Transient().Use(() => instance);
            }
        }
    }
}
