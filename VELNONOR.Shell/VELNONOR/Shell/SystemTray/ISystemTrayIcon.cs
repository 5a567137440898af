/*
 * Handle to one tray icon that the tray service shows and later closes.
 */
namespace VELNONOR.Shell.SystemTray
{
    public interface ISystemTrayIcon
    {
        TaskBarIcon TaskBarIcon { get; }
    }
}
