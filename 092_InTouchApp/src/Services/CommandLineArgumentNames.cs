namespace InTouch.App.Services;

/// <summary>
/// Values hold the bare name, without the leading slashes used in the shortcuts.
/// </summary>
public static class CommandLineArgumentNames
{
    /// <summary>
    /// Open settings window.
    /// Shortcut: i-fix //settings
    /// </summary>
    public const string OpenSettings = "settings";

    /// <summary>
    /// Close the application if it is already running. If not, do nothing.
    /// Shortcut: i-fix //quit
    /// </summary>
    public const string Quit = "quit";

    /// <summary>
    /// Refresh data and update
    /// </summary>
    public const string Updated = "updated";
}
