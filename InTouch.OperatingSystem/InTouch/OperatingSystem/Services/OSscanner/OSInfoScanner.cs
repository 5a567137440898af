using Microsoft.Win32;

namespace InTouch.OperatingSystem.Services.OSscanner;

/// <summary>
/// Reads the Windows version from the OS and the system theme from the user's personalisation
/// settings; anything else, or a machine that is not Windows, scans as Unknown.
/// </summary>
public class OSInfoScanner : IOSInfoScanner
{
    private const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

    public WinVersion ScanWindowsVersion()
    {
        if (!System.OperatingSystem.IsWindows())
            return WinVersion.Unknown;

        var version = Environment.OSVersion.Version;
        return (version.Major, version.Minor) switch
        {
            (5, _) => WinVersion.Xp,
            (6, 0) => WinVersion.Vista,
            (6, 1) => WinVersion.Seven,
            (6, _) => WinVersion.Eight,
            (10, _) when version.Build >= 22000 => WinVersion.Eleven,
            (10, _) => WinVersion.Ten,
            _ => WinVersion.Unknown
        };
    }

    public ThemeMode ScanTheme()
    {
        if (!System.OperatingSystem.IsWindows())
            return ThemeMode.Unknown;

        using var key = Registry.CurrentUser.OpenSubKey(PersonalizeKey);
        return key?.GetValue("SystemUsesLightTheme") switch
        {
            int light when light != 0 => ThemeMode.Light,
            int => ThemeMode.Dark,
            _ => ThemeMode.Unknown
        };
    }
}
