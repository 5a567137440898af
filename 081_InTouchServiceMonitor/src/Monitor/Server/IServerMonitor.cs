namespace InTouch.ServiceMonitor.Monitor.Server;

/// <summary>
/// Availability of the Data Services server: reachable while the network is up.
/// </summary>
public interface IServerMonitor : IMonitor
{
}
