/*
 * Lists the services whose registered command line contains a folder path, queried from WMI
 * Win32_Service, and deletes a service by running sc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace InTouch.Uninstall.Lib.Services
{
	internal class WindowsServiceManager
	{
		internal static IEnumerable<InstalledService> GetInstalledServices(string path)
		{
			var services = new List<InstalledService>();
			// PathName holds the whole command line, so a substring test is used, and the
			// doubled-backslash form is matched too.
			var safePath = path.Replace("\\", "\\\\");

			var searcher = new ManagementObjectSearcher(new ObjectQuery("select Name, PathName, State from Win32_Service"));
			var servicesFound = searcher.Get();
			foreach (var serviceFound in servicesFound)
			{
				var name = serviceFound["Name"] as string;

				var fullPath = serviceFound["PathName"] as string ?? string.Empty;
				if (!fullPath.Contains(path) && !fullPath.Contains(safePath))
				{
					continue;
				}

				services.Add(new InstalledService(name, fullPath));
			}

			return services;
		}

		internal static bool UninstallService(string name)
		{
			const string processPath = "sc";
			// Quotes are stripped so the name stays one argument: My"Svc becomes delete "MySvc";
			// success means sc exited with 0.
			var arguments = $"delete \"{name?.Replace("\"", string.Empty)}\"";

			return ProcessManager.NewProcess(processPath, arguments, null) == 0;
		}
	}
}
