using System;
using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ProxyManagement
{
    /// <summary>
    /// The command or query represents a process heart beat
    /// </summary>
    [Serializable]
    public class ProxyHeartBeat : IQueueMessage
    {
        /// <summary>
        /// Process ID that owns the query or command
        /// </summary>
        public int OwnerPid { get; }

        /// <inheritdoc cref="ProxyHeartBeat" />
        public ProxyHeartBeat(int ownerPid)
        {
            // Stored as given with no check, so zero or a negative number reaches receivers
            // unchanged.
            this.OwnerPid = ownerPid;
        }
    }
}
