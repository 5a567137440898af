using CommandLine;

namespace InTouch.Configurations.Host.Service;

/// <summary>
/// service (the default): run as the InTouch Windows service with its local API.
/// </summary>
[Verb("service", isDefault: true, HelpText = "Run the InTouch service")]
public class ServiceOptions : InTouchOptions
{
}
