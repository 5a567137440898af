using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ApplicationEvents
{
    /// <summary>
    /// Notification that the software is about to be rebooted
    /// </summary>
    [System.Serializable]
    public class SystemReboot : IQueueMessage
    {
        /// <inheritdoc cref="SystemReboot" />
        public SystemReboot()
        {
        }
    }
}
