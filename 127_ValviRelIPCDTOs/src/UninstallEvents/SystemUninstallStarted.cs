using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.UninstallEvents
{
    /// <summary>
    /// Notification that the system is starting the uninstallation
    /// </summary>
    [System.Serializable]
    public class SystemUninstallStarted : IQueueMessage
    {
        /// <inheritdoc cref="SystemUninstallStarted" />
        public SystemUninstallStarted()
        {
        }
    }
}
