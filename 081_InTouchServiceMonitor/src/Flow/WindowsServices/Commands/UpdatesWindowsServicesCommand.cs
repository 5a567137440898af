/*
 * Command carrying a string property map for each app, keyed by app name; the constructor stores
 * the given dictionary reference without copying it.
 */
namespace InTouch.ServiceMonitor.Flow.WindowsServices.Commands;
using System.Collections.Generic;
using global::Flow.Reactive.Streams.Ephemeral.Commands;

public class UpdatesWindowsServicesCommand: Command
{
    public IDictionary<string, IDictionary<string, string>> AppPropertiesByAppName { get; }

    public UpdatesWindowsServicesCommand(IDictionary<string, IDictionary<string, string>> appPropertiesByAppName)
    {
        AppPropertiesByAppName = appPropertiesByAppName;
    }
}
