using System;
using InTouch.DTO;
using InTouch.IPC.DTOs.Definitions;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.OperationEvents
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
