using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ApplicationEvents
{
    /// <summary>
    /// The command or query represents a process heart beat
    /// </summary>
    [System.Serializable]
    public class HeartBeat : IQueueMessage
    {
        
        /// <inheritdoc cref="HeartBeat" />
        public HeartBeat()
        {
        }
    }
}
