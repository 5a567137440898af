using ValviRel.DTO.IPC;

namespace ValviRel.IPC.DTOs.ApplicationEvents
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
