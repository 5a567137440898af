/*
 * Brings a process's main window to the front through user32, first restoring it with ShowWindow
 * when IsIconic reports it minimised.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UtilitiesLib.Logs;

namespace UtilitiesLib.ConsoleOperations
{
    public static class WindowHelper
    {
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
        [DllImport("User32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int nCmdShow);
        [DllImport("User32.dll")]
        private static extern bool IsIconic(IntPtr handle);

        const int SW_RESTORE = 9;

        public static void BringProcessToFront(Process process)
        {
            // MainWindowHandle is IntPtr.Zero for a process with no main window.
            IntPtr handle = process.MainWindowHandle;
            if (IsIconic(handle))
            {
                ShowWindow(handle, SW_RESTORE);
            }

            SetForegroundWindow(handle);
        }
    }
}
