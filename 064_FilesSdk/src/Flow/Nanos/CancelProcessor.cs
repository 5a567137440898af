/*
 * Handles Cancel events in two steps. It first signals the carried CancellationTokenSource when
 * the operation still exists. It then reacts to the operation's status: an operation that is
 * processing is marked canceled in the OperationsTable, an operation that is already canceled is
 * left alone, and a missing or otherwise finished operation produces an OperationFailure.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;

namespace Files.Sdk.Flow.Nanos
{
    internal class CancelProcessor : EventListenerNano<Cancel>
    {
        public override IObservable<Unit> Connect() =>
            ListenAndQuery<OperationsTable>()
                .Select((tuple) =>
                {
                    tuple.Item2.TryGetData(tuple.Item1.OperationId, out var operation);
                    return (tuple.Item1, operation);
                })
                .Do(tuple =>
                {
                    // This runs before the status check, so the token is cancelled for any status
                    // once the operation is found. Checking IsCancellationRequested first keeps a
                    // repeated cancel from calling Cancel again.
                    if(tuple.operation != null && !tuple.Item1.CancellationTokenSource.IsCancellationRequested) tuple.Item1.CancellationTokenSource.Cancel();
                })
                .Select((tuple) =>
                {
                    // Each branch returns an inner observable, and SelectMany below flattens them.
                    // A second cancel of an operation that is already canceled emits only Unit and
                    // reports no failure.
                    return tuple.Item2?.Status switch
                    {
                        OperationStatus.Processing => Observable.Return(tuple.Item1)
                            .Update<Cancel, OperationsTable>(this, (cancel, operationsQueue) =>
                                operationsQueue.RegisterOperationsCanceled(new[] { cancel.OperationId })),
                        OperationStatus.Canceled => Observable.Return(Unit.Default),
                        null => Observable.Return(Unit.Default).Notify<Unit, OperationFailure>(this, _ => new OperationFailure(
                            $"Cancel failed, operation {tuple.Item1.OperationId} not found", FailureType.OperationNotFound, 
                            nameof(CancelProcessor), tuple.Item1.OperationId, tuple.Item1.CommandId)),
                        _ => Observable.Return(Unit.Default).Notify<Unit, OperationFailure>(this, _ => new OperationFailure(
                            $"Cancel operation {tuple.Item1.OperationId} invalid", FailureType.OperationInvalid, 
                            nameof(CancelProcessor), tuple.Item1.OperationId, tuple.Item1.CommandId)),
                    };
                }).SelectMany(x => x);
    }
}
