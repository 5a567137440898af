using System;
using System.Collections.Generic;
using InTouch.DTO;
using InTouch.DTO.IPC;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Notification informing that an operation failed because the service does not have administative privileges
    /// </summary>
    [Serializable]
    public class OperationNoAdminPrivileges : IQueueMessage
    {
        /// <summary>
        /// Collection of apps that failed to due to unsufficient rights
        /// </summary>
        public IReadOnlyCollection<(AppInfo, Guid, OperationContext)> AppsWithUnfinishedOperations { get; }


        /// <inheritdoc cref="OperationNoAdminPrivileges" />
        [JsonConstructor]
        public OperationNoAdminPrivileges(
            IReadOnlyCollection<(AppInfo, Guid, OperationContext)> appsWithUnfinishedOperations)
        {
            // Each entry is an unnamed tuple, so Json.NET writes the items as Item1, Item2 and
            // Item3; changing the element order changes the wire shape.
            this.AppsWithUnfinishedOperations = appsWithUnfinishedOperations;
        }
    }
}
