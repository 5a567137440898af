/*
 * Pairs an application name with its resolved Windows service name.
 */
namespace InTouch.ServiceMonitor.Flow.WindowsServices.Streams;

public class WindowsServiceData
{
    public string App { get; set; }
    public string ServiceName { get; set; }
}
