using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.HealingEvents
{
    /// <summary>
    /// Notification that system healing has completed
    /// </summary>
    [System.Serializable]
    public class HealingCompleted : IQueueMessage
    {
        /// <summary>
        /// Status code informing whether the healing was successful
        /// </summary>
        public int ExitCode { get; }

        /// <inheritdoc cref="HealingCompleted" />
        public HealingCompleted(int exitCode)
        {
            // A plain int is used here, not OperationExitCodeEnum as in the other completion
            // messages, so codes are not limited to that enum.
            ExitCode = exitCode;
        }
    }
}
