/*
 * Minimal COM interop for reading a shortcut's target: the shell link coclass, the single
 * IShellLink method needed, and the find-data struct that method fills.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace InTouch.Uninstall.Lib.Services
{
	internal class ShellHelpers
	{
		/// <summary>
		/// Buffer length passed to GetPath; STGM_READ opens the shortcut file for reading only.
		/// </summary>
		internal const int MAX_PATH = 260;
		internal const int STGM_READ = 0;

		/// <summary>
		/// The shell's shortcut object (CLSID_ShellLink); it implements IShellLink and IPersistFile.
		/// </summary>
		[ComImportAttribute()]
		[GuidAttribute("00021401-0000-0000-C000-000000000046")]
		internal class ShellLink
		{
		}

		[ComImportAttribute()]
		[GuidAttribute("000214F9-0000-0000-C000-000000000046")]
		[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IShellLink
		{
			/// <summary>
			/// A ComImport interface maps its members to vtable slots in declaration order, so
			/// GetPath must stay first and any added method must follow the native order.
			/// </summary>
			void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath,
			             out WIN32_FIND_DATAW pfd, int fFlags);
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct WIN32_FIND_DATAW
		{
			public uint dwFileAttributes;
			public long ftCreationTime;
			public long ftLastAccessTime;
			public long ftLastWriteTime;
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
			public uint dwReserved0;
			public uint dwReserved1;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string cFileName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
			public string cAlternateFileName;
		}
	}
}
