using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ApplicationEvents
{
    /// <summary>
    /// Notification that the system has just been updated to a specific version
    /// </summary>
    [System.Serializable]
    public class SystemUpdated : IQueueMessage
    {
        /// <summary>
        /// Version the system as updated to
        /// </summary>
        public string Version { get; }

        /// <inheritdoc cref="SystemUpdated" />
        public SystemUpdated(string version)
        {
            // Kept as a string with no format check; null or an empty version passes through
            // unchanged.
            this.Version = version;
        }
    }
}
