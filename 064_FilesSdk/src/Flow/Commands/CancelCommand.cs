/*
 * Carries the id of an operation to cancel, plus a fresh GUID as CommandId so each cancel request
 * is distinct.
 */
using System;
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace Files.Sdk.Flow.Commands
{
    public class CancelCommand : Command
    {
        public string OperationId { get; }
        public string CommandId { get; }
        public override bool Trace => true;

        public CancelCommand(string operationId)
        {
            OperationId = operationId;
            CommandId = Guid.NewGuid().ToString();
        }
    }
}
