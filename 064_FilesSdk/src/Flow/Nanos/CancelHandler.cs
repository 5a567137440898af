/*
 * Turns a CancelCommand into a Cancel event for the operation it names, or into an
 * OperationNotFound failure when the OperationsTable holds no such operation.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;

namespace Files.Sdk.Flow.Nanos
{
    internal class CancelHandler : HandlerNano<CancelCommand>
    {
        public override IObservable<Unit> Connect() =>
            HandleAndQuery<OperationsTable>()
                .Select((payload) =>
                {
                    // The return value is ignored, and the null check below decides whether the
                    // operation was found.
                    payload.Item2.TryGetData(payload.Item1.OperationId, out var operation);
                    if (operation == null)
                        return Observable.Return(Unit.Default).Notify<Unit, OperationFailure>(this, _ => new OperationFailure(
                            $"Cancel failed, operation {payload.Item1.OperationId} not found", FailureType.OperationNotFound, 
                            nameof(CancelHandler), payload.Item1.OperationId, payload.Item1.CommandId));
                    // The Cancel event carries the operation's own CancellationTokenSource, so a
                    // listener can cancel it without looking it up again.
                    return Observable.Return(Unit.Default).Notify<Unit, Cancel>(this, _ =>
                        new Cancel(payload.Item1.OperationId, payload.Item1.CommandId, operation.CancellationTokenSource));
                })
                .SelectMany(x => x);
    }
}
