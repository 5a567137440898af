/*
 * Finds .lnk files anywhere under a folder whose resolved target path starts with a given prefix,
 * reading each target through the shell link COM object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace InTouch.Uninstall.Lib.Services
{
	internal class ShortCutsManager
	{
		internal static IEnumerable<string> GetAllShortCuts(string shortCutsPath, string shortCutsTargetPath)
		{
			if (!Directory.Exists(shortCutsPath))
			{
				return new List<string>();
			}

			return
				Directory.GetFiles(shortCutsPath, "*.lnk", SearchOption.AllDirectories)
				         .Where(shortCutFullPath => GetShortCutTargetPath(shortCutFullPath).StartsWith(shortCutsTargetPath))
				         .ToList();
		}

		internal static string GetShortCutTargetPath(string shortCutFullPath)
		{
			try
			{
				var shellLink = new ShellHelpers.ShellLink();
				((System.Runtime.InteropServices.ComTypes.IPersistFile) shellLink).Load(shortCutFullPath, ShellHelpers.STGM_READ);
				var builder = new StringBuilder(ShellHelpers.MAX_PATH);
				((ShellHelpers.IShellLink) shellLink).GetPath(builder, builder.Capacity, out _, 0);

				return builder.ToString();
			}
			catch
			{
				Console.WriteLine($"Failed to load shortcut data: {shortCutFullPath}");
				return string.Empty;
			}
		}
	}
}
