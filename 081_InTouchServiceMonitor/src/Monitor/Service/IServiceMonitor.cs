namespace InTouch.ServiceMonitor.Monitor.Service;

/// <summary>
/// Availability of the InTouch service: its Windows service runs and its heartbeats arrive.
/// </summary>
public interface IServiceMonitor : IMonitor
{
}
