using CommandLine;

namespace InTouch.Configurations.Host.Expunge;

/// <summary>
/// expunge: uninstall InTouch itself.
/// </summary>
[Verb("expunge", HelpText = "Uninstall InTouch")]
public class ExpungeOptions : InTouchOptions
{
}
