/*
 * Stream marked Public that publishes an OperationTerminated event with the operation id and the
 * TerminatedStatus it ended with.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace Files.Sdk.Flow.Streams
{
    internal class OperationTerminatedStream : EventsStream<OperationTerminated>
    {
        public override bool Public => true;
    }
    
    public class OperationTerminated : StreamData
    {
        public TerminatedStatus Status { get; }
        public string OperationId { get; }
        
        public OperationTerminated(string operationId, TerminatedStatus status)
        {
            Status = status;
            OperationId = operationId;
        }
    }
}
