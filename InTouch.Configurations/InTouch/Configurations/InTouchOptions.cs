using InTouch.Configurations.Host;

namespace InTouch.Configurations;

/// <summary>
/// Base of the service host's verbs (setup, repair, setupAsAdmin, expunge, service).
/// </summary>
public abstract class InTouchOptions : HostOptions
{
}
