/*
 * Builds WPF windows on a given dispatcher and tracks them by a generated Guid, so callers get an
 * id at once and can look up or close the window later. The id is reserved with a null placeholder
 * before the window exists. The builder swaps in the real window only if the placeholder is still
 * there, so CloseWindow can cancel a window that is still being built. When a window closes, its
 * view model's close event is signalled and its entry is dropped.
 */
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Velnonor.Licensing.BackgroundApp.Managers
{
    internal class WindowManager : IWindowManager
    {
        private readonly ConcurrentDictionary<Guid, Window> _windows;
        private readonly Dispatcher _dispatcher;

        public WindowManager(Dispatcher dispatcher)
        {
            _windows = new();
            _dispatcher = dispatcher;
        }

        public Guid StartNewWindow<TWindowType, TDataContext>(Guid clientId, Action<TWindowType>? initializer = null, bool showAsDialog = false)
            where TWindowType : Window, new()
            where TDataContext : BaseViewModel
        {
            // generate guid for window
            Guid windowId;

            // Retries until an unused Guid is reserved. A null value marks a window that is still
            // being built.
            do { windowId = Guid.NewGuid(); }
            while (!_windows.TryAdd(windowId, null));

            // Building is queued on the dispatcher from a pool thread, so this method returns the
            // id before the window exists, and GetWindow answers null until the swap below
            // succeeds.
            Task.Run(() =>
            {
                _dispatcher.Invoke(() =>
                {
                    var window = new TWindowType();
                    //Need to set here again, as window construction might take too long, and processing will continue with null value
                    // If the placeholder is gone, the window was closed while being built.
                    if (!_windows.TryUpdate(windowId, window, null))
                    {
                        window.Close();
                        return;
                    }

                    try
                    {
                        initializer?.Invoke(window);
                        // The window constructor or the initializer must have set a DataContext of
                        // type TDataContext. Otherwise the cast or the assignments throw, and the
                        // catch below frees the id.
                        var model = (TDataContext)window.DataContext;
                        model.WindowId = windowId;
                        model.ClientId = clientId;
                        model.AppToServerClient = ClientFactory.CreateUiClient();
                        // The close handler is attached only after setup succeeded, so a failed
                        // window is removed by the catch block instead.
                        window.Closed += OnWindowClosed;
                        if (showAsDialog)
                        {
                            // Showing as a dialog only keeps the window on top. It is still shown
                            // non-modally with Show.
                            window.Topmost = true;
                        }
                        window.Show();
                        window.Activate();
                    }
                    catch (Exception ex)
                    {
                        // Logged here, as nobody observes this task; the id is freed, so the
                        // caller's GetWindow answers null.
                        Log.For(this).Error(ex, "Window {type} could not be shown.", typeof(TWindowType).Name);
                        _windows.TryRemove(windowId, out _);
                        window.Close();
                    }
                });
            });

            return windowId;
        }

        // this is fired after a window has been closed
        void OnWindowClosed(object? sender, EventArgs e)
        {
            // Wakes anything waiting on the view model's close event, then forgets the id.
            var window = (Window)sender;
            var model = (BaseViewModel)window.DataContext;
            model.WindowClosedEvent.Set();
            _windows.Remove(model.WindowId, out _);
        }

        /// <summary>
        /// Returns null both for an unknown id and for a window that is still being built.
        /// </summary>
        public Window GetWindow(Guid id)
        {
            if (_windows.ContainsKey(id))
            {
                return _windows[id];
            }
            else
            {
                return null;
            }
        }

        public void CloseWindow(Guid id)
        {
            if (!_windows.ContainsKey(id))
            {
                return;
            }

            var window = _windows[id];

            // If TryRemove fails while the id is still present, the builder has just swapped in
            // the real window. TryGetValue then fetches it, and it is closed below.
            if (window == null)
            {
                // Still being built: removing the placeholder makes the builder close the window.
                if (_windows.TryRemove(new KeyValuePair<Guid, Window>(id, null)) || !_windows.TryGetValue(id, out window))
                {
                    return;
                }
            }

            // Close must run on the thread that owns the window, so the call is marshalled there
            // when needed and blocks until it finishes.
            if (window.Dispatcher.CheckAccess())
            {
                window.Close();
            }
            else
            {
                window.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(window.Close));
            }
        }
    }
}
