/*
 * Reads the starter tool's relative path from the WindowsServiceStarterToolRelativePath app
 * setting.
 */
using InTouch.Configurations;

namespace InTouch.ServiceMonitor.Services;

internal class ServiceMonitorConfigurations : ConfigurationsProvider, IServiceMonitorConfigurations
{
    public string WindowsServiceStarterToolRelativePath => AppSettings["WindowsServiceStarterToolRelativePath"];
}
