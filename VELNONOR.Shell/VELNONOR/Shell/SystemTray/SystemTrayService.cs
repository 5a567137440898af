/*
 * Turns tray settings into a visible icon wrapped in a private handle; closing a handle disposes
 * its icon, and a null handle is ignored.
 */
namespace VELNONOR.Shell.SystemTray
{
    public class SystemTrayService : ISystemTrayService
    {
        public ISystemTrayIcon ShowInSystemTray(SystemTraySettings settings) => new SystemTrayIcon(new TaskBarIcon(settings));

        public void Close(ISystemTrayIcon icon) => icon?.TaskBarIcon.Dispose();

        private class SystemTrayIcon : ISystemTrayIcon
        {
            /// <summary>
            /// Only the service builds handles, so each one holds the icon it created.
            /// </summary>
            public SystemTrayIcon(TaskBarIcon taskBarIcon) => TaskBarIcon = taskBarIcon;

            public TaskBarIcon TaskBarIcon { get; }
        }
    }
}
