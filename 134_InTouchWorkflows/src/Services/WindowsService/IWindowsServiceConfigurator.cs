/*
 * Contract for managing an app's Windows service: naming it from manifest properties, and
 * installing or updating, uninstalling, stopping or starting it. Type reports which
 * WindowsServiceTypes kind an implementation handles, and the registry registers two
 * implementations.
 */
using System.Collections.Generic;

namespace InTouch.Workflows.Services.WindowsService
{
    public interface IWindowsServiceConfigurator
    {
        WindowsServiceTypes Type { get; }

        string GetServiceName(string app, IDictionary<string, string> manifestProperties);

        bool UninstallService(string app, string version, string executablePath, IDictionary<string, string> properties);

        bool InstallOrUpdateService(string app, string version, string executablePath, IDictionary<string, string> properties);

        bool StopService(string app, IDictionary<string, string> properties);

        bool StartService(string serviceName, string appName = null);
    }
}
