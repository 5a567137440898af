namespace InTouch.ServiceMonitor.Monitor.MessagingBroker;

/// <summary>
/// Availability of the messaging broker's Windows service.
/// </summary>
public interface IMessagingBrokerMonitor : IMonitor
{
}
