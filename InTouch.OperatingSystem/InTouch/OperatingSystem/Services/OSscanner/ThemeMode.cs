namespace InTouch.OperatingSystem.Services.OSscanner;

/// <summary>
/// The system (taskbar) theme; the names match the tray icon folders.
/// </summary>
public enum ThemeMode
{
    Unknown,
    Light,
    Dark
}
