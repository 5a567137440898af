using System;
using System.Runtime.InteropServices;
using System.Text;

namespace InTouch.FilesManagement.Services.FileSystem
{
	internal static class Kernel32
	{
		/// <summary>
		/// Native calls used to locate the desktop of the user at the console.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern uint WTSGetActiveConsoleSessionId();

		[DllImport("Wtsapi32.dll")]
		public static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);

		[DllImport("shell32.dll")]
		public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags,
		                                         [Out] StringBuilder pszPath);
	}
}
