/*
 * Options of the setup verb, mapped by the command line parser. Parsing fails when app, channel or
 * version is missing.
 */
using CommandLine;

namespace InTouch.Configurations.Host.Setup;

/// <summary>
/// setup: install one app version from a local cache (used by the setup bootstrapper).
/// </summary>
[Verb("setup", HelpText = "Install an application version")]
public class SetupOptions : InTouchOptions
{
    [Option("app", Required = true, HelpText = "Application to install")]
    public string App { get; set; }

    [Option("channel", Required = true, HelpText = "Channel of the version")]
    public string Channel { get; set; }

    [Option("version", Required = true, HelpText = "Version to install")]
    public string Version { get; set; }

    /// <summary>
    /// Not required, so it stays null when not given.
    /// </summary>
    [Option("cache", Required = false, HelpText = "Folder holding the manifests and files to install from")]
    public string Cache { get; set; }

    /// <summary>
    /// A bool option is a switch: present sets true, absent keeps the false default.
    /// </summary>
    [Option("disableAutoUpdates", Required = false, Default = false, HelpText = "Turn the automatic updates off")]
    public bool DisableAutoUpdates { get; set; }

    /// <summary>
    /// Spelled all lowercase on the command line, unlike the other option names.
    /// </summary>
    [Option("skipprerequisites", Required = false, Default = false, HelpText = "Do not install the prerequisites")]
    public bool SkipPrerequisites { get; set; }
}
