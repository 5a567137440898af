using System;
using System.Collections.Generic;
using InTouch.DTO;
using InTouch.IPC.DTOs.Definitions;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Notification informing that the operation for a specific app has just completed
    /// </summary>
    [Serializable]
    public class OperationCompleted : BaseOperationReportMessage
    {
        /// <summary>
        /// State of the operation once completed
        /// </summary>
        public OperationState State  { get; }

        /// <summary>
        /// Status code informing whether the operation was successful
        /// </summary>
        public OperationExitCodeEnum ExitCode { get; }

        /// <summary>
        /// Parameters that may be necessary in order to properly construct a error message
        /// </summary>
        public IReadOnlyCollection<string> ErrorParameters { get; }


        /// <inheritdoc cref="OperationCompleted" />
        [JsonConstructor]
        public OperationCompleted(
            App app,
            OperationContext context,
            Guid id,
            OperationState state,
            OperationExitCodeEnum exitCode,
            IReadOnlyCollection<string> errorParameters = null) : base(app, context, id)
        {
            // Marked with JsonConstructor, so Json.NET matches parameters to properties by name;
            // renaming a parameter breaks deserialization of that value.
            this.State = state;
            this.ExitCode = exitCode;
            // Defaults to null when omitted, so receivers must treat null and an empty collection
            // as both meaning no parameters.
            this.ErrorParameters = errorParameters;
        }
    }
}
