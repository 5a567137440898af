/*
 * Ephemeral event stream of Cancel events, each pairing an operation id and a command id with the
 * CancellationTokenSource a consumer can use to cancel the related work.
 */
using System.Threading;
using Flow.Reactive.Streams.Ephemeral;


namespace Files.Sdk.Flow.Streams.Internal
{
    internal class CancelStream : EventsStream<Cancel> { }

    internal class Cancel : StreamData
    {
        public string OperationId { get; }
        public string CommandId { get; }
        public CancellationTokenSource CancellationTokenSource { get; }
        
        public Cancel(string operationId, string commandId, CancellationTokenSource cancellationTokenSource)
        {
            OperationId = operationId;
            CommandId = commandId;
            CancellationTokenSource = cancellationTokenSource;
        }
    }   
}
