/*
 * Public persisted stream whose state is a table from app name to an availability flag; each state
 * begins as a new instance.
 */
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Table;

namespace InTouch.ServiceMonitor.Flow.WindowsServices.Streams;

internal class WindowsServicesAvailabilityStream : PersistedStream<WindowsServicesAvailabilityByAppName>
{
    public override bool Public => true;
    public override WindowsServicesAvailabilityByAppName InitialState => new();
}

public class WindowsServicesAvailabilityByAppName : TablePersistedData<string, bool> { }
