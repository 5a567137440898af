/*
 * Declares two user32 calls, one bringing a window to the front and one checking a window handle;
 * both return the Win32 BOOL marshalled as bool.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Presentation
{
    /// <summary>
    /// The user32 window functions the screens call.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);
    }
}
