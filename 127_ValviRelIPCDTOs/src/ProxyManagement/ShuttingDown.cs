using System;
using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ProxyManagement
{
    /// <summary>
    /// This command represents a pending shutdown
    /// </summary>
    [Serializable]
    public class ShuttingDown : IQueueMessage
    {
        /// <summary>
        /// Process ID that requested termination
        /// </summary>
        public int RequesterPid { get; }

        /// <inheritdoc cref="ShuttingDown" />
        public ShuttingDown(int requesterPid)
        {
            // The requester is recorded unvalidated; zero or a stale process ID passes through as
            // is.
            this.RequesterPid = requesterPid;
        }
    }
}
