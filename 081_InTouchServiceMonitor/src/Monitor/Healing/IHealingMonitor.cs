namespace InTouch.ServiceMonitor.Monitor.Healing;

/// <summary>
/// Availability of system healing: false while a heal runs.
/// </summary>
public interface IHealingMonitor : IMonitor
{
}
