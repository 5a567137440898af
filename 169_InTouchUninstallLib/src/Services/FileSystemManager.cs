/*
 * Deletes files and folders and reports the outcome as a bool, where a missing target counts as
 * already done. It also lists candidate desktop folders. That list merges every visible Desktop
 * folder under the profiles root with the desktop of the user who holds the active console
 * session, found through the Kernel32 native calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace InTouch.Uninstall.Lib.Services
{
	internal class FileSystemManager
	{
		internal static bool DeleteFolder(DirectoryInfo folder)
		{
			if (!folder.Exists)
			{
				return true;
			}

			try
			{
				// Every file at any depth is reset to Normal first, so read-only or system
				// attributes do not make the recursive Delete fail.
				var filesPaths = folder.GetFiles("*", SearchOption.AllDirectories).Select(f => f.FullName);
				foreach (var filePath in filesPaths)
				{
					File.SetAttributes(filePath, FileAttributes.Normal);
				}

				folder.Delete(true);
				return true;
			}
			catch
			{
				// Any failure from enumeration, attribute change or deletion is reported as false
				// instead of being thrown.
				return false;
			}
		}

		internal static bool DeleteFile(string path)
		{
			var file = new FileInfo(path);
			if (!file.Exists)
			{
				return true;
			}

			try
			{
				file.Delete();
				return true;
			}
			catch
			{
				return false;
			}
		}

		internal static IEnumerable<string> UsersDesktops()
		{
			var loggedInUserDesktop = GetDesktopPathForLoggedInUser();

			// Only Desktop folders that exist and lack the Hidden attribute are kept.
			var usersDesktops =
				GetUsersFolders().Select(userRootPath => new DirectoryInfo(Path.Combine(userRootPath, InTouchEnvironment.Desktop)))
				                 .Where(desktop => desktop.Exists && (desktop.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
				                 .Select(desktop => desktop.FullName)
				                 .ToList();

			// The console user's desktop is added only when it exists and is not already listed,
			// compared by exact string.
			if (loggedInUserDesktop != null && loggedInUserDesktop.Exists && !usersDesktops.Contains(loggedInUserDesktop.FullName))
			{
				usersDesktops.Add(loggedInUserDesktop.FullName);
			}

			return usersDesktops;
		}

		private static ICollection<string> GetUsersFolders()
		{
			return
				Directory.GetDirectories(InTouchEnvironment.UsersFolder.FullName, "*", SearchOption.TopDirectoryOnly)
				         .Where(Directory.Exists)
				         .ToList();
		}

		private static DirectoryInfo GetDesktopPathForLoggedInUser()
		{
			try
			{
				// The chain goes from the active console session to that session's user token to
				// the desktop folder for that token; any thrown exception yields null, which
				// UsersDesktops skips.
				var sessionId = Kernel32.WTSGetActiveConsoleSessionId();
				Kernel32.WTSQueryUserToken(sessionId, out var hUserToken);
				var path = new StringBuilder(260);
				Kernel32.SHGetFolderPath(IntPtr.Zero, (int) SpecialFolderCSIDL.CSIDL_DESKTOPDIRECTORY, hUserToken, 0U, path);
				return new DirectoryInfo(path.ToString());
			}
			catch (Exception e)
			{
				Console.WriteLine($"Failed to obtain desktop folder for logged in user: {e.Message}");
				return null;
			}
		}
	}
}
