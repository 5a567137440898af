/*
 * Runs the licensing tray application and keeps only one copy of it active. When another process
 * with the same executable name is running, it asks that copy over a gRPC client to show its
 * manager window, or just exits when started with -hideWindow. Otherwise it sets up logging, the
 * dependency injection container, the notification service, mediator handlers, the main window,
 * the tray icon and menu, and a local gRPC server. Closing the window only hides it until
 * ExitApplication sets _isExit. Mediator requests are moved onto the UI Dispatcher before they
 * touch windows.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Velnonor.Licensing.BackgroundApp.Helpers;
using Velnonor.Licensing.BackgroundApp.Managers;
using Velnonor.Licensing.BackgroundApp.Monitor;
using Velnonor.Licensing.BackgroundApp.Services;
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.ExperimentalFeatures;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Persistence;
using Velnonor.Licensing.Persistence.Repositories;
using Velnonor.Licensing.Service.Library.Common;
using Velnonor.Licensing.Service.Library.Server;
using Velnonor.Licensing.Service.Library.ServerToApp;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;
using Velnonor.Licensing.UI.ViewModels;
using Velnonor.Licensing.UI.ViewModels.Activation;
using Velnonor.Licensing.UI.ViewModels.Settings;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using Server = Grpc.Core.Server;
using VELNONOR.Rx.Extensions.Schedulers;
using Velnonor.Licensing.InTouchUtilities;
using static Velnonor.Licensing.BackgroundApp.Helpers.BaloonNotificationHelper;

namespace Velnonor.Licensing.BackgroundApp
{
    public partial class App : System.Windows.Application
    {
        // tray icon to spawn main window
        private NotifyIcon _notifyIcon;
        /// <summary>
        /// Exit guard: while false, closing the main window only hides it. Only ExitApplication
        /// sets it, and once true a second exit call returns at once.
        /// </summary>
        private bool _isExit;
        /// <summary>
        /// gRPC server created and started by StartGrpcServer, bound to a
        /// LicensingServerToAppService resolved from the container.
        /// </summary>
        private Server _server;

        /// <summary>
        /// Filled only by BuildServiceProvider in RunNewInstance, so it stays null in a second
        /// instance that shuts down straight away.
        /// </summary>
        public ServiceProvider AppServiceProvider { get; private set; }

        public App() : base()
        {
            // Runs in the constructor, before OnStartup and before any window exists, so views and
            // threads created later pick up the default cultures.
            InitializeRequiredComponents();
        }

        private void InitializeRequiredComponents()
        {
            SetCulture();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Exact, case-sensitive match on the whole argument, so launching with -hideWindow
            // starts the app in the tray only.
            var showWindow = !e.Args.Contains("-hideWindow");

            if (IsAlreadyRunning())
            {
                UpdateRunningInstance(showWindow);
            }
            else
            {
                // base.OnStartup runs only for a new instance, so the Startup event never fires in
                // a copy that is about to shut down.
                base.OnStartup(e);
                RunNewInstance(showWindow);
            }
        }

        /// <summary>
        /// Counts processes named like the entry assembly file without extension, and this process
        /// is one of them. Two running copies give a length of 2, so true is returned. Any process
        /// with the same name counts, whatever it is.
        /// </summary>
        private static bool IsAlreadyRunning()
        {
            //check to see if any other process exists with the same name. if so, then this is either another Manager process in which case you don't want this one to run.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length > 1; //if can't find any, then return false
        }

        private void UpdateRunningInstance(bool showWindow)
        {
            if (showWindow)
            {
                // The client asks the copy already running to show its manager on the General
                // page.
                var client = ClientFactory.CreateClient();
                client.ShowManager(new ShowManagerRequest { Page = AppPageEnum.General });
            }

            // The second process always ends here, whether or not it asked the first copy to show
            // its window.
            Shutdown();
        }

        private void RunNewInstance(bool showWindow)
        {
            // Order matters: logging comes first so later steps can log, and the provider must
            // exist before anything resolves from it. The window must exist before the tray
            // handlers can show it, and the icon must exist before the context menu is attached to
            // it.
            ConfigureLogging();
            Log.For(this).Information("Licensing Manager starting.");

            BuildServiceProvider();
            StartServices();
            RegisterHandlers();
            CreateMainWindow();
            CreateTrayIcon();
            CreateContextMenu();
            StartGrpcServer();

            if (showWindow)
            {
                ShowMainWindow();
            }

            Log.For(this).Information("Licensing Manager started.");
        }

        private static void ConfigureLogging()
        {
            LogBuilder.AddLogging(LicensingFolder.LogFolderManager);

            // catch all unhandled exceptions to log them
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // The logger category is the exception's runtime type, not this class.
                var exception = (Exception)args.ExceptionObject;
                Log.For(exception.GetType()).Fatal(exception, "Unhandled exception occurred");
            };
        }

        private void BuildServiceProvider()
        {
            // Create DI container
            var collection = new ServiceCollection();

            // Every command has a dependency on the db singleton, so it is initialized first
            collection.AddLicensingContext();
            collection.AddSingleton<IRepositoryFactory, RepositoryFactory>();
            // The scheduler wraps the SynchronizationContext captured on the thread running
            // OnStartup, so Rx work scheduled through it posts back to that thread.
            collection.AddSingleton<ISchedulerProvider>(new SchedulerProvider(new SynchronizationContextScheduler(SynchronizationContext.Current)));
            collection.AddSingleton<IMediator, Mediator>();
            collection.AddSingleton<ILicensingMonitor, LicensingMonitor>();

            collection.AddSingleton<IMainThreadDispatcher, MainThreadDispatcher>();
            // The factory passes the application's own Dispatcher to WindowManager.
            collection.AddSingleton<IWindowManager, WindowManager>(_ => new WindowManager(Dispatcher));

            collection.AddSingleton<IExperimentalFeature, ExperimentalFeature>();
            collection.AddSingleton<IRealTimeCache, RealTimeCache>();
            // The factory returns the IRealTimeCache singleton cast to its concrete type, so the
            // publisher and the cache are one shared instance. A plain second registration would
            // create a separate cache.
            collection.AddSingleton<IRealTimeCachePublisher, RealTimeCache>(x => (RealTimeCache)x.GetRequiredService<IRealTimeCache>());
            collection.AddSingleton<NotificationService>();
            collection.AddSingleton<ToastNotificationHelper>();
            // Transient, but StartGrpcServer resolves it only once, so the server holds a single
            // instance.
            collection.AddTransient<LicensingServerToAppService>();
            // View models are transient, so each resolve builds a fresh object.
            collection.AddTransient<MainWindowViewModel>();
            collection.AddTransient<LicensesViewModel>();
            collection.AddTransient<KeyTransferViewModel>();
            collection.AddTransient<NetworkConfigurationViewModel>();
            collection.AddTransient<ActivationViewModel>();
            collection.AddTransient<MalfunctionViewModel>();
            collection.AddTransient<ActivationSucceededViewModel>();
            collection.AddTransient<ActivationProgressIndicatorViewModel>();
            collection.AddTransient<ManageLicenseSelectionViewModel>();

            // Add IServiceProvider to collection and build it
            collection.AddSingleton<IServiceProvider, ServiceProvider>(); // cyclic reference for injection IServiceProvider into other services
            Log.For(this).Verbose("Finished configuring services.");
            // Registrations added after this line would not be part of the built provider.
            AppServiceProvider = collection.BuildServiceProvider();
        }

        private void StartServices()
        {
            // Resolving the singleton creates it, and Start begins its work. This needs the
            // provider built first.
            var monitorService = AppServiceProvider.GetRequiredService<NotificationService>();
            monitorService.Start();
        }

        private void RegisterHandlers()
        {
            var mediator = AppServiceProvider.GetRequiredService<IMediator>();
            // Dispatcher.Invoke runs the window work on the UI thread and blocks the caller until
            // it finishes, so the request can come from any thread.
            mediator.RegisterHandler<Core.Mediator.Requests.ShowMainWindowRequest>(x =>
            {
                Dispatcher.Invoke(ShowMainWindow);
            });

            // This handler marshals to the Dispatcher itself.
            mediator.RegisterHandler<Core.Mediator.Requests.AddNotificationRequest>(OnAddNotificationRequest);
            mediator.RegisterHandler<PanelRequest>(x => Dispatcher.Invoke(() => OnPanelRequest(x)));

            // make sure we attach to app closing request, to gracefully dispose DI container
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => ExitApplication();
            // Ctrl+C and process exit may both fire, but the _isExit guard lets ExitApplication
            // run its body only once.
            Console.CancelKeyPress += (sender, args) => ExitApplication();
        }

        private void SetCulture()
        {
            // A null culture means the system culture is kept.
            var culture = InTouchApplicationContext.GetCulture();
            if (culture != null)
            {
                // A failure to set the culture is logged and startup goes on with the previous
                // defaults.
                try
                {
                    CultureInfo.DefaultThreadCurrentCulture = culture;
                    CultureInfo.DefaultThreadCurrentUICulture = culture;

                    Log.For(this).Debug("Culture set to " + culture);
                }
                catch (Exception ex)
                {
                    Log.For(this).Error(ex, "Error setting culture.");
                }
            }
            else
            {
                Log.For(this).Debug("No custom culture found.");
            }
        }

        private void CreateMainWindow()
        {
            var mainWindowVm = AppServiceProvider.GetRequiredService<MainWindowViewModel>();
            var dispatcher = AppServiceProvider.GetRequiredService<IMainThreadDispatcher>();
            MainWindow = new UI.Views.MainWindow() { DataContext = mainWindowVm };
            // The dispatcher is set before ReloadNotifications, so view models that marshal
            // through IMainThreadDispatcher have a target.
            dispatcher.SetDispatcher(MainWindow.Dispatcher); // init the dispatcher for the view models
            (MainWindow as UI.Views.MainWindow).Closing += MainWindow_Closing;
            mainWindowVm.ReloadNotifications();
        }

        private void OnPanelRequest(PanelRequest request)
        {
            var mainWindow = MainWindow as UI.Views.MainWindow;
            // The names must match flyout names in MainWindow. Only Notifications and Settings set
            // a name.
            var flyoutName = string.Empty;
            switch (request.Panel)
            {
                case MainWindowPanels.Notifications:
                    flyoutName = "NotificationFlyout";
                    break;
                case MainWindowPanels.Settings:
                    flyoutName = "SettingsFlyout";
                    break;
            }

            var flyout = GetFlyoutByName(mainWindow, flyoutName);
            if (flyout == null)
            {
                Log.For(this).Error("Flyout {name} not found", flyoutName);
                return;
            }

            // An operation outside these three leaves the flyout as it was.
            switch (request.Operation)
            {
                case PanelOperation.Open:
                    flyout.IsOpen = true;
                    break;
                case PanelOperation.Close:
                    flyout.IsOpen = false;
                    break;
                case PanelOperation.Toggle:
                    flyout.IsOpen = !flyout.IsOpen;
                    break;
            }

            // Every other flyout is closed, so at most one stays open. For example, opening
            // Settings while Notifications is open closes Notifications.
            CloseAllFlyoutsButThis(mainWindow, flyoutName);
        }

        private static VELNONOR.Presentation.Controls.Flyout GetFlyoutByName(UI.Views.MainWindow mainWindow, string name)
        {
            // Linear scan that skips items that are not Flyout and returns the first name match,
            // or null when none matches.
            foreach (var item in mainWindow.Flyouts.Items)
            {
                if (item is VELNONOR.Presentation.Controls.Flyout flyout && flyout.Name == name)
                {
                    return flyout;
                }
            }
            return null;
        }
        private static void CloseAllFlyoutsButThis(UI.Views.MainWindow mainWindow, string name)
        {
            // Only Flyout items with a different name are closed, and this one keeps the state
            // just set.
            foreach (var item in mainWindow.Flyouts.Items)
            {
                if (item is VELNONOR.Presentation.Controls.Flyout flyout && flyout.Name != name)
                {
                    flyout.IsOpen = false;
                }
            }
        }

        private void CreateTrayIcon()
        {
            _notifyIcon = new NotifyIcon();
            // Double click, balloon click and the first menu item all lead to ShowMainWindow.
            _notifyIcon.DoubleClick += (s, args) => ShowMainWindow(); // double click tray
            _notifyIcon.BalloonTipClicked += (s, args) => ShowMainWindow(); // baloon message click
            _notifyIcon.Icon = BackgroundApp.Properties.Resources.LicensingManager;
            _notifyIcon.Visible = true;
            _notifyIcon.Text = I18n.Properties.Resources.General_OpenLicenseManager_ToolTip;
        }

        private void CreateContextMenu()
        {
            _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.Items.Add(I18n.Properties.Resources.General_OpenLicenseManager).Click += (s, e) =>
            {
                ShowMainWindow();
            };
            _notifyIcon.ContextMenuStrip.Items.Add(I18n.Properties.Resources.General_Exit).Click += (s, e) =>
            {
                ExitApplication();
            };
        }

        private void RemoveContextMenu()
        {
            // The icon is hidden before Dispose so it leaves the tray at once.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }

        // start server for inter app grpc communication
        private void StartGrpcServer()
        {
            // Listens on localhost port 4551 with insecure credentials, serving
            // LicensingServerToAppAPI calls.
            _server = new Server
            {
                Services = { LicensingServerToAppAPI.BindService(AppServiceProvider.GetRequiredService<LicensingServerToAppService>()) },
                Ports = { new ServerPort("localhost", 4551, ServerCredentials.Insecure) }
            };
            _server.Start();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unless exiting, the close is cancelled and the window only hidden, so the app keeps
            // running in the tray.
            if (!_isExit)
            {
                e.Cancel = true;
                MainWindow.Hide();
            }
        }

        private void ShowMainWindow()
        {
            // Show, restore and activate each run only when needed, so a visible, restored window
            // is just brought forward.
            if (!MainWindow.IsVisible)
            {
                MainWindow.Show();
            }

            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            // Briefly setting Topmost and activating pulls the window in front of others, and
            // clearing it afterwards stops it staying always on top.
            MainWindow.Topmost = true; // somehow make sure this window will be in front
            MainWindow.Activate();
            MainWindow.Topmost = false; // and make it not always on top
        }

        private void ExitApplication()
        {
            // ExitApplication can be reached from the menu, ProcessExit and Ctrl+C, and Shutdown
            // can itself raise ProcessExit. The flag makes repeat calls return.
            if (_isExit)
                return;

            _isExit = true;

            // Invoked on the Dispatcher because ProcessExit and CancelKeyPress handlers may not
            // run on the UI thread. Since _isExit is already true, MainWindow_Closing lets this
            // close through.
            Dispatcher.Invoke(MainWindow.Close);
            RemoveContextMenu(); // needs to be removed manually
            // The container is disposed after the window is closed, so the view models are done
            // using its singletons.
            AppServiceProvider.Dispose();
            Log.For(this).Information("Licensing Manager closing");

            Shutdown();
        }

        private void OnAddNotificationRequest(Core.Mediator.Requests.AddNotificationRequest request)
        {
            Dispatcher.Invoke(() =>
            {
                var notification = request.Notification;

                // Alerts appear only when the window is hidden and the notification is an error or
                // warning. Other notifications, or a visible window, produce no popup.
                if (!MainWindow.IsVisible
                    && NotificationHelper.IsErrorOrWarning(notification.NotificationType)) // showing alerts to account for new notification not appearing on list
                {
                    var title = "VELNONOR Licensing";
                    var text = NotificationHelper.GetText(notification.NotificationType, notification.TextData, notification.Date);

                    // Windows versions below major 10 get a tray balloon, and later ones get a
                    // toast.
                    if (Environment.OSVersion.Version.Major < 10)
                    {
                        var toolTipIcon = GetToolTipIconForNotification(notification.NotificationType);
                        // TimeSpan of 10 seconds gives 10000 ms as the balloon timeout.
                        _notifyIcon.ShowBalloonTip((int)TimeSpan.FromSeconds(10).TotalMilliseconds, title, text, toolTipIcon);
                    }
                    else
                    {
                        var toastNotificationHelper = AppServiceProvider.GetRequiredService<ToastNotificationHelper>();
                        // The toast is keyed by the notification id as a string.
                        toastNotificationHelper.ShowToastForNotification(notification.Id.ToString(), text);
                    }
                }
            });
        }
    }
}
