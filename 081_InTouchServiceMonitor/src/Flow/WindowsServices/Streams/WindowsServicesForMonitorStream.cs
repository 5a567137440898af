/*
 * Public persisted stream holding the app-to-service pairs to monitor; each state begins as a new
 * instance.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.ServiceMonitor.Flow.WindowsServices.Streams;

internal class WindowsServicesForMonitorStream : PersistedStream<WindowsServicesForMonitor>
{
    public override bool Public => true;
    public override WindowsServicesForMonitor InitialState => new();
}

internal class WindowsServicesForMonitor : PersistedStreamData
{
    /// <summary>
    /// Starts as an empty list, so a fresh state holds no services rather than null.
    /// </summary>
    public IReadOnlyCollection<WindowsServiceData> Services { get; set; } = new List<WindowsServiceData>();
}
