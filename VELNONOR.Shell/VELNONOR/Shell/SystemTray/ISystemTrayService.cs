namespace VELNONOR.Shell.SystemTray
{
    /// <summary>
    /// Shows icons in the notification area and removes them.
    /// </summary>
    public interface ISystemTrayService : IShellService
    {
        ISystemTrayIcon ShowInSystemTray(SystemTraySettings settings);

        void Close(ISystemTrayIcon icon);
    }
}
