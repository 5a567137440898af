/*
 * Options of the repair verb, mapped by the command line parser. Parsing fails when app, channel
 * or version is missing.
 */
using CommandLine;

namespace InTouch.Configurations.Host.Repair;

/// <summary>
/// repair: repair one app version from a local cache (used by the setup bootstrapper).
/// </summary>
[Verb("repair", HelpText = "Repair an application version")]
public class RepairOptions : InTouchOptions
{
    [Option("app", Required = true, HelpText = "Application to repair")]
    public string App { get; set; }

    [Option("channel", Required = true, HelpText = "Channel of the version")]
    public string Channel { get; set; }

    [Option("version", Required = true, HelpText = "Version to repair")]
    public string Version { get; set; }

    /// <summary>
    /// Not required, so it stays null when not given.
    /// </summary>
    [Option("cache", Required = false, HelpText = "Folder holding the manifests and files to repair from")]
    public string Cache { get; set; }

    /// <summary>
    /// A bool option is a switch: present sets true, absent keeps the false default.
    /// </summary>
    [Option("disableAutoUpdates", Required = false, Default = false, HelpText = "Turn the automatic updates off")]
    public bool DisableAutoUpdates { get; set; }

    /// <summary>
    /// Also a switch that is false unless passed.
    /// </summary>
    [Option("repairRelatedApps", Required = false, Default = false, HelpText = "Repair the related applications too")]
    public bool RepairRelatedApps { get; set; }
}
