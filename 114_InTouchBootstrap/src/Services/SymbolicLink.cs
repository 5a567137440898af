/*
 * Resolves a file or directory path to its final form by opening a handle and asking Windows for
 * the path behind it, which follows symbolic links and junctions. The \\?\ prefix is then
 * stripped.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace InTouch.Bootstrap.Services
{
    internal class SymbolicLink : ISymbolicLink
    {
        public string GetRealPath(string path)
        {
            // Throws before opening anything when neither a directory nor a file exists.
            if (!Directory.Exists(path) && !File.Exists(path)) throw new IOException("Path not found");

            var directoryHandle = Kernel32.CreateFile(new DirectoryInfo(path)
                .FullName, 0, 2, IntPtr.Zero, 3, 0x02000000, IntPtr.Zero);

            if (directoryHandle.IsInvalid) throw new Win32Exception(Marshal.GetLastWin32Error());

            var result = new StringBuilder(512);

            if (Kernel32.GetFinalPathNameByHandle(directoryHandle.DangerousGetHandle(), result, result.Capacity, 0) < 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            // Example: \\?\C:\Data\App becomes C:\Data\App.
            if (result.Length >= 4 && result[0] == '\\' && result[1] == '\\' && result[2] == '?' && result[3] == '\\')
                return result.ToString().Substring(4);

            return result.ToString();
        }
    }
}
