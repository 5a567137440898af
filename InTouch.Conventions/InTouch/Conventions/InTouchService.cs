using System.Diagnostics;
using Microsoft.Win32;

namespace InTouch.Conventions;

/// <summary>
/// The InTouch service: its names, the address of its local API and the heartbeat it publishes.
/// </summary>
public static class InTouchService
{
    public const string ShortName = "InTouch";

    public const string Name = "InTouch.Service";

    /// <summary>
    /// The local REST API of the service (loopback only).
    /// </summary>
    public const string Host = "http://localhost:18800";

    public static readonly TimeSpan HeartBeatInterval = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Three missed beats mean the service is gone.
    /// </summary>
    public static readonly TimeSpan HeartBeatTimeOutInterval = TimeSpan.FromSeconds(15);

    /// <summary>
    /// The version of the installed InTouch, empty when it is not installed.
    /// </summary>
    public static string Version => VersionFor(ShortName);

    public static bool InTouchInstalled => !string.IsNullOrEmpty(Version);

    /// <summary>
    /// The DisplayVersion of an app's uninstall entry, empty when the app is not registered.
    /// </summary>
    public static string VersionFor(string app)
    {
        if (!OperatingSystem.IsWindows())
            return string.Empty;

        using var key = Registry.LocalMachine.OpenSubKey(InTouchRegistryConfigurations.Uninstall(app));
        return key?.GetValue("DisplayVersion") as string ?? string.Empty;
    }
}
