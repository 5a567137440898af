/*
 * Shows, hides and shuts down the WPF main window for the tray, running each action on the
 * application dispatcher. Hide records the window's last non-minimized state, and Restore returns
 * the window to it. MinimizeToTray shows a "still running" notification until the user clicks or
 * dismisses one; that sets DismissHideInsteadOfClose, so later hides stay silent. Loaded polls the
 * main window and reports each change in its loaded state.
 */
namespace InTouch.App.Services.Shell.SystemTray
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using InTouch.App.Services.Shell.Notifications;
    using InTouch.App.Services.Shell.Settings;
    using InTouch.Conventions;
    using InTouch.Metrics;
    using Velnonor.Logging;

    internal class WindowController : IWindowController, IShellService
    {
        private readonly INotificationService _notificationService;
        private readonly IUserSettings _userSettings;

        private readonly IAppMetrics _appMetrics;

        public WindowController(INotificationService notificationService, IUserSettings userSettings, IAppMetrics appMetrics)
        {
            _notificationService = notificationService;
            _notificationService.ToastDismissed += OnToastDismissed;
            _userSettings = userSettings;
            _appMetrics = appMetrics;
            PreviousState = WindowState.Normal;

            // Polls every 200 ms, checking on the dispatcher of the thread that built this
            // controller. DistinctUntilChanged passes only changes, so checks of false, false,
            // true emit false then true, and Retry resubscribes after an error.
            Loaded = Observable
                .Interval(TimeSpan.FromMilliseconds(200))
                .ObserveOn(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher))
                .Select(_ => App?.MainWindow is not null && App.MainWindow.IsLoaded)
                .DistinctUntilChanged()
                .Retry();
        }

        public IObservable<bool> Loaded { get; }

        /// <summary>
        /// A missing main window counts as Minimized, so this is false when there is none.
        /// </summary>
        public bool MainWindowOpened => MainWindowState == WindowState.Normal || MainWindowState == WindowState.Maximized;

        public void OnUiThread(Action action) => Dispatcher.Invoke(action);

        public T OnUiThread<T>(Func<T> func) => Dispatcher.Invoke(func);

        public void OpenAndBringToFront() => OnUiThread(Restore);

        public void MinimizeToTray()
        {
            OnUiThread(
                () =>
                {
                    if (!_userSettings.DismissHideInsteadOfClose)
                    {
                        ShowRunningInBackgroundNotification();
                    }

                    Hide();
                    _appMetrics.ReportCloseToTray();
                });
        }

        public bool IsShuttingDown { get; private set; }

        public void ShutdownApplication()
        {
            OnUiThread(
                () =>
                {
                    // The flag is set before Shutdown, so a second call returns here and the
                    // shutdown metric is reported only once.
                    if (IsShuttingDown)
                    {
                        return;
                    }

                    IsShuttingDown = true;
                    _appMetrics.ReportShutdownApplication();

                    App.Shutdown();
                });
        }

        private static Application App => Application.Current;

        /// <summary>
        /// Throws when the current application has no dispatcher, so every OnUiThread call depends
        /// on one.
        /// </summary>
        private static Dispatcher Dispatcher => Application.Current.Dispatcher ?? throw new Exception("how can there be no dispatcher");

        private static Window MainWindow => App.MainWindow;

        private static WindowState MainWindowState => MainWindow?.WindowState ?? WindowState.Minimized;

        private WindowState PreviousState { get; set; }

        private void Restore()
        {
            MainWindow?.Show();
            MainWindow?.Activate();
            if (MainWindow is not null)
            {
                MainWindow.WindowState = PreviousState;
            }
        }

        private void Hide()
        {
            // A minimized window is remembered as Normal, so Restore never leaves it minimized; a
            // maximized window comes back maximized.
            PreviousState = MainWindowState == WindowState.Minimized
                ? WindowState.Normal
                : MainWindowState;
            if (MainWindow is not null)
            {
                MainWindow.WindowState = WindowState.Minimized;
            }

            MainWindow?.Hide();
        }

        private void ShowRunningInBackgroundNotification()
        {
            _notificationService.Inform(
                Properties.Resources.Application_StillRunningDetail,
                Properties.Resources.Application_StillRunning,
                false,
                OnNotificationClick);
        }

        /// <summary>
        /// Dismissing the toast counts the same as clicking it: both stop future background
        /// notifications.
        /// </summary>
        private void OnToastDismissed(object sender, EventArgs e)
        {
            OnNotificationClick();
        }

        private void OnNotificationClick()
        {
            _userSettings.DismissHideInsteadOfClose = true;
        }
    }
}
