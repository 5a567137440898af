/*
 * Command carrying one app's name and a new availability flag; the handler applies it only to apps
 * the stream already tracks.
 */
namespace InTouch.ServiceMonitor.Flow.WindowsServices.Commands;
using global::Flow.Reactive.Streams.Ephemeral.Commands;

public class UpdateWindowsServiceAvailabilityCommand : Command
{
    public string AppName { get; }
    public bool Availability { get; }

    public UpdateWindowsServiceAvailabilityCommand(string appName, bool availability)
    {
        AppName = appName;
        Availability = availability;
    }
}
