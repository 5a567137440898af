using System;
using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.ProxyManagement
{
    /// <summary>
    /// This command represents a request to terminate the proxy processes as soon as there are no connections
    /// </summary>
    [Serializable]
    public class Terminate : IQueueMessage
    {
        /// <summary>
        /// Process ID that requested termination
        /// </summary>
        public int RequesterPid { get; }

        /// <inheritdoc cref="Terminate" />
        public Terminate(int requesterPid)
        {
            // Only the requester is carried; the message holds no connection count, so the
            // receiver decides when no connections remain.
            this.RequesterPid = requesterPid;
        }
    }
}
