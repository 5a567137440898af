/*
 * Runs a callback on a window's dispatcher thread, directly when already there, otherwise
 * synchronously through Dispatcher.Invoke.
 */
using System;
using System.Windows;

namespace GarroDex.Dialogs
{
    internal static class WindowsExtensions
    {
        public static void OnUiThread(this Window window, Action callback)
        {
            if (window.Dispatcher.CheckAccess())
            {
                callback();
                return;
            }

            window.Dispatcher.Invoke(callback);
        }
    }
}
