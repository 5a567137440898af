/*
 * Shell service contract for the main window: running work on the UI thread, opening or minimizing
 * to tray, shutdown state, and an observable Loaded signal.
 */
using System;
using VELNONOR.Shell;

namespace InTouch.App.Services.Shell.SystemTray
{
    public interface IWindowController : IShellService
    {
        bool MainWindowOpened { get; }

        void OnUiThread(Action action);

        T OnUiThread<T>(Func<T> func);

        void OpenAndBringToFront();

        void MinimizeToTray();

        bool IsShuttingDown { get; }

        void ShutdownApplication();

        IObservable<bool> Loaded { get; }
    }
}
