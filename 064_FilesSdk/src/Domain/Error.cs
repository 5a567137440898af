using System;
using Files.Sdk.Flow.Streams;

namespace Files.Sdk.Domain
{
    /// <summary>
    /// Why a file failed: the message, the class it failed in, the kind of failure and the
    /// exception behind it, if any.
    /// </summary>
    public class Error
    {
        public string Message { get; }
        public string Context { get; }
        public FailureType Failure { get; }
        public Exception Exception { get; }

        public Error(string message, string context, FailureType failure, Exception exception = null)
        {
            Message = message;
            Context = context;
            Failure = failure;
            Exception = exception;
        }
    }
}
