/*
 * Maps the terminal operation statuses (faulted, successful, canceled) to their TerminatedStatus
 * equivalents.
 */
using System;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal static class OperationStatusExtension
    {
        public static TerminatedStatus ConvertTo(this OperationStatus status)
        {
            return status switch
            {
                OperationStatus.Faulted => TerminatedStatus.Failure,
                OperationStatus.Successful => TerminatedStatus.Success,
                OperationStatus.Canceled => TerminatedStatus.Canceled,
                _ => throw new ArgumentOutOfRangeException(nameof(OperationStatus))
            };
        }
    }
}
