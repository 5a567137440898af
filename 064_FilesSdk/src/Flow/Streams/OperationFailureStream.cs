/*
 * Stream marked Public that publishes OperationFailure events, each with a failure type, a message
 * and a context, plus optional operation and command ids that default to null when a failure is
 * not tied to an operation or command.
 */
using Flow.Reactive.Streams.Ephemeral;


namespace Files.Sdk.Flow.Streams
{
    public class OperationFailureStream : EventsStream<OperationFailure>
    {
        public override bool Public => true;
    }

    public class OperationFailure : StreamData
    {
        public FailureType Failure { get; }
        public string Message { get; }
        public string OperationId { get; }
        public string CommandId { get; }
        public string Context { get; }

        public OperationFailure(string message, FailureType failure, string context, string operationId = null,
            string commandId = null)
        {
            Failure = failure;
            Message = message;
            Context = context;
            OperationId = operationId;
            CommandId = commandId;
        }
    }
}
