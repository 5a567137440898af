using System.Collections.Generic;
using InTouch.DTO;

namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Result of the operation for a specific app
    /// </summary>
    public class OperationResult
    {
        /// <summary>
        /// Status code informing whether the operation was successful
        /// </summary>
        public OperationExitCodeEnum ExitCode { get; }

        /// <summary>
        /// Parameters that may be necessary in order to properly construct a error message
        /// </summary>
        public IReadOnlyCollection<string> ErrorParameters { get; }


        /// <inheritdoc cref="OperationResult" />
        public OperationResult(
            OperationExitCodeEnum exitCode,
            IReadOnlyCollection<string> errorParameters = null)
        {
            // Unlike the queue messages, this type has no Serializable attribute and no
            // JsonConstructor.
            this.ExitCode = exitCode;
            // A null collection is allowed and is the default, so readers must check for it before
            // use.
            this.ErrorParameters = errorParameters;
        }
    }
}
