using System;
using InTouch.DTO;
using InTouch.DTO.IPC;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.Definitions
{
    /// <summary>
    /// Base notification reporting on the operation for a specific app
    /// </summary>
    [Serializable]
    public abstract class BaseOperationReportMessage : IQueueMessage
    {
        /// <summary>
        /// Application instance
        /// </summary>
        public App App { get; }
        
        /// <summary>
        /// Operation context
        /// </summary>
        public OperationContext Context { get; }
        
        /// <summary>
        /// Correlation ID. Same as non-OK response
        /// </summary>
        public Guid Id { get; }
        

        /// <inheritdoc cref="BaseOperationReportMessage" />
        [JsonConstructor]
        protected BaseOperationReportMessage(
            App app,
            OperationContext context,
            Guid id)
        {
            // Marked with JsonConstructor so Json.NET can fill these getter-only properties;
            // derived constructors pass the same three values through.
            this.App = app;
            this.Context = context;
            // The same Id travels in the started, progress and completed messages for one
            // operation, which lets a receiver link them.
            this.Id = id;
        }
    }
}
