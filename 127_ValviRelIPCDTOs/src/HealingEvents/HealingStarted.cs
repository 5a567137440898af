using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.HealingEvents
{
    /// <summary>
    /// Notification that system healing has started
    /// </summary>
    [System.Serializable]
    public class HealingStarted : IQueueMessage
    {

        /// <inheritdoc cref="HealingStarted" />
        public HealingStarted()
        {
        }
    }
}
