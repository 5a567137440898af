/*
 * Supplies the relative path of the Windows service starter tool.
 */
namespace InTouch.ServiceMonitor.Services;

public interface IServiceMonitorConfigurations
{
    string WindowsServiceStarterToolRelativePath { get; }
}
