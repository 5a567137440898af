/*
 * Reports the machine's Windows version and system theme, one method each.
 */
namespace InTouch.OperatingSystem.Services.OSscanner;

public interface IOSInfoScanner
{
    WinVersion ScanWindowsVersion();

    ThemeMode ScanTheme();
}
