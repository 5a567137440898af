using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace UserInterfaceLibrary
{
    /// <summary>
    /// A window without the system menu and its minimise, maximise and close buttons, for dialogs
    /// that close only through their own buttons.
    /// </summary>
    public class WindowWithoutControls : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var handle = new WindowInteropHelper(this).Handle;
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
