namespace InTouch.Conventions;

/// <summary>
/// Registry keys (under HKEY_LOCAL_MACHINE) that InTouch writes for the apps it stages.
/// </summary>
public static class InTouchRegistryConfigurations
{
    public const string DefaultPublisherName = InTouchEnvironment.VelnonorAlias;

    public const string UninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    private const string AppPathsRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

    public static string Uninstall(string app) => $@"{UninstallRoot}\{app}";

    public static string AppPaths(string exe) => $@"{AppPathsRoot}\{exe}";
}
