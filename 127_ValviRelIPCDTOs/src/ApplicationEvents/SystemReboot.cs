using ValviRel.DTO.IPC;

namespace ValviRel.IPC.DTOs.ApplicationEvents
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
