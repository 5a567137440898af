/*
 * Works with Windows services for the monitors. IsRunningByServiceName counts Running or
 * StartPending as running, and it logs a warning and returns false on any exception, such as an
 * unknown name. StartByServiceName runs the configured starter tool elevated, with the service
 * name as its argument. GetNameByAppProperties derives a service name from app properties.
 */
using System.ServiceProcess;
using Velnonor.Logging;

namespace InTouch.ServiceMonitor.Services;

using System.IO;

internal class WindowsServiceManager : IWindowsServiceManager
{
    private readonly ILogger _logger;
    private readonly IProcessManager _processManager;
    private readonly IServiceMonitorConfigurations _serviceMonitorConfigurations;

    public WindowsServiceManager(
        ILogger logger,
        IProcessManager processManager,
        IServiceMonitorConfigurations serviceMonitorConfigurations)
    {
        _logger = logger;
        _processManager = processManager;
        _serviceMonitorConfigurations = serviceMonitorConfigurations;
    }

    public bool IsRunningByServiceName(string serviceName)
    {
        try
        {
            using var sc = new ServiceController(serviceName);
            return IsRunning(sc);
        }
        catch (Exception exception)
        {
            _logger.Warn($"Failed to get {serviceName} service status: {exception}");
            return false;
        }
    }

    public bool StartByServiceName(string serviceName)
    {
        // The tool path is resolved against the current directory, so it depends on where the
        // process was started from.
        var callerDir = Directory.GetCurrentDirectory();
        var windowsServiceStarterToolPath = Path.GetFullPath(Path.Combine(callerDir, _serviceMonitorConfigurations.WindowsServiceStarterToolRelativePath));
        // The process manager returns -1 when starting fails, which also counts as not started.
        return _processManager.ExecuteInAdminModeAndWaitForExit(windowsServiceStarterToolPath, serviceName, null) == 0;
    }

    /// <summary>
    /// Uses the serviceName property, matched ignoring case, and falls back to defaultValue if it
    /// is missing or empty, then turns spaces and slashes into dots; e.g. no property and "My
    /// App/Core" gives "My.App.Core".
    /// </summary>
    public string GetNameByAppProperties(string defaultValue, IDictionary<string, string> properties)
    {
        const string serviceNameProperty = "serviceName";
        var value = properties
            .Where(kvp => kvp.Key.Equals(serviceNameProperty, StringComparison.InvariantCultureIgnoreCase))
            .Select(kvp => kvp.Value)
            .FirstOrDefault();

        if (string.IsNullOrEmpty(value))
        {
            value = defaultValue;
        }

        return value.Replace(' ', '.').Replace('/', '.').Replace('\\', '.');
    }

    private static bool IsRunning(ServiceController sc)
    {
        var status = sc.Status;
        if (status == ServiceControllerStatus.Running || status == ServiceControllerStatus.StartPending)
        {
            return true;
        }

        return false;
    }
}
