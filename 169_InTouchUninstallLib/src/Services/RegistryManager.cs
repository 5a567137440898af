/*
 * Removes the product's machine-wide registry data under HKEY_LOCAL_MACHINE: the Uninstall entry
 * for each application, class keys whose names start with an application name, and the product's
 * area key. It also tells the shell that file associations changed. Each remover logs any thrown
 * exception to the console and returns false.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace InTouch.Uninstall.Lib.Services
{
	internal class RegistryManager
	{
		[DllImport("Shell32.dll")]
		private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

		internal static void NotifyDesktop()
		{
			// The association-changed event is sent with the flush flag, so the call returns only
			// after the shell has processed it.
			const int SHCNE_ASSOCCHANGED = 0x8000000;
			const int SHCNF_FLUSH = 0x1000;

			// notify the system that something has changed
			SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);
		}

		private static string UninstallRegistryKey(string app)
		{
			return $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{app}";
		}

		private static string ProgramIdsRootRegistryKey => @"SOFTWARE\Classes";

		private static string InTouchAreaRegistryKey => @"SOFTWARE\Microsoft\Windows\CurrentVersion\InTouch";

		internal static bool RemoveUninstallRegistryKey(string app)
		{
			var appUninstallRegistryKey = UninstallRegistryKey(app);

			try
			{
				// Passing false makes a missing key count as success; DeleteSubKey still throws
				// when the key has subkeys, which returns false.
				Registry.LocalMachine.DeleteSubKey(appUninstallRegistryKey, false);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine($"Failed to delete registry key {appUninstallRegistryKey}: {e.Message}");
				return false;
			}
		}

		internal static bool RemoveProgramIdsRegistryKey(string app)
		{
			try
			{
				var classes = Registry.LocalMachine.OpenSubKey(ProgramIdsRootRegistryKey, writable: true);
				if (classes == null)
				{
					return true;
				}

				// This is a prefix match, so app "Foo" also removes "FooBar"; each match is
				// deleted with its whole subtree.
				classes.GetSubKeyNames().Where(name => name.StartsWith(app)).ToList().ForEach(appClass => classes.DeleteSubKeyTree(appClass, true));

				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine($"Failed to delete Program Ids for {app}: {e.Message}");
				return false;
			}
		}

		internal static bool RemoveInTouchAreaOnRegistry()
		{
			try
			{
				Registry.LocalMachine.DeleteSubKeyTree(InTouchAreaRegistryKey, false);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine($"Failed to delete InTouch Area on registry: {e.Message}");
				return false;
			}
		}
	}
}
