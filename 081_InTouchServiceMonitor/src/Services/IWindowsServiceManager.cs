/*
 * Checks and starts Windows services by name, and resolves a service name from app properties with
 * a default.
 */
namespace InTouch.ServiceMonitor.Services;

using System.Collections.Generic;

public interface IWindowsServiceManager
{
    bool IsRunningByServiceName(string serviceName);

    bool StartByServiceName(string serviceName);

    string GetNameByAppProperties(string defaultValue, IDictionary<string, string> properties);
}
