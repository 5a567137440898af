using System;
using ValviRel.DTO;
using ValviRel.IPC.DTOs.Definitions;
using Newtonsoft.Json;

namespace ValviRel.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Notification informing that the operation for a specific app has just started
    /// </summary>
    [Serializable]
    public class OperationStarted : BaseOperationReportMessage
    {
        /// <inheritdoc cref="OperationStarted" />
        [JsonConstructor]
        public OperationStarted(
            App app,
            OperationContext context,
            Guid id) : base(app, context, id)
        {
        }
    }
}
