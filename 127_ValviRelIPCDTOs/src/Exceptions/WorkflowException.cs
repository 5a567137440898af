using System;
using System.Collections.Generic;

namespace InTouch.IPC.DTOs.Exceptions
{
    /// <summary>
    /// Generic exception thrown when a workflow error occurs
    /// </summary>
    public class WorkflowException : Exception
    {
        /// <summary>
        /// Arguments that must be used to construct the error message
        /// </summary>
        public IReadOnlyCollection<string> Arguments { get; }


        /// <inheritdoc cref="WorkflowException" />
        /// <param name="arguments">Collection of strings to be used as message arguments</param>
        public WorkflowException(IReadOnlyCollection<string> arguments)
        {
            // Only the arguments are kept; the base Exception gets no message, so its Message text
            // is the default one.
            this.Arguments = arguments;
        }
    }
}
