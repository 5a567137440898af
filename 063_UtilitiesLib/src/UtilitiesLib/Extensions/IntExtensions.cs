using System;
using System.Runtime.InteropServices;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="int"/> type.
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// This is a Windows-only import; on other platforms the call fails at run time.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int FormatMessage(int dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId, System.Text.StringBuilder lpBuffer, int nSize, IntPtr Arguments);

        /// <summary>
        /// Gets the error message, as produced by the OS, given the int error code.
        /// </summary>
        /// <param name="errorCode">The defining error code.</param>
        /// <returns>A string error message produced by the OS.</returns>
        public static string GetSystemMessage(this int errorCode)
        {
            const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

            var message = new System.Text.StringBuilder(512);
            // A language id of 0 lets the system pick the message language.
            FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, errorCode, 0, message, message.Capacity, IntPtr.Zero);

            int len = message.Length;
            // System messages end with CR LF, so LF is removed first and then CR.
            if (len > 0 && message[len - 1] == '\n') len--;
            if (len > 0 && message[len - 1] == '\r') len--;
            message.Length = len;

            return message.ToString();
        }

        /// <summary>
        /// Rounds this value up at a specified decimal place.
        /// </summary>
        /// <param name="d">Int to round up.</param>
        /// <param name="decimalplaces">The number if decimal places to round up to.</param>
        public static int Ceiling(this int d, int decimalplaces)
        {
            var scale = Math.Pow(10, decimalplaces);
            // Only a negative decimalplaces changes a whole number. For example 1234 with -2 gives
            // ceiling(12.34) = 13, scaled back to 1300. Convert.ToInt32 rounds to the nearest
            // integer, which absorbs float error such as 1299.9999.
            return Convert.ToInt32(Math.Ceiling(d * scale) / scale);
        }
    }
}
