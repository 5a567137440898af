/*
 * Cleans shared state on the thread pool after each operation-terminated event. It reads the
 * terminated operation from the operations table, then runs three steps one after another. If the
 * operation faulted, it notifies a file-finished result for other still-processing operations that
 * share its failed file. It then removes the operation from the operations table and strips the
 * operation's entries from the files queue. Separate events are merged, so they can be handled
 * concurrently.
 */
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Files.Sdk.Flow.Nanos
{
    internal class Pruner : EventListenerNano<OperationTerminated>
    {
        private readonly ISchedulerProvider _schedulerProvider;

        public Pruner(
            ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }

        public override IObservable<Unit> Connect()
        {
            return
                ListenAndQuery<OperationsTable>()
                .ObserveOn(_schedulerProvider.ThreadPool)
                .MergeSelect(operationTerminatedPayload =>
                {
                    // The operation is read before any step runs, so a faulted operation's failed
                    // file and error are still available to the rectify step; a null result is
                    // filtered out there.
                    Operation operation = operationTerminatedPayload.Item2.GetData(operationTerminatedPayload.Item1.OperationId);

                    IObservable<Unit> cleanUpInconsistentOperations = RectifyInconsistentOperations(operation, operationTerminatedPayload);
                    IObservable<Unit> pruneOperation = PruneOperation(operationTerminatedPayload);
                    IObservable<Unit> pruneFiles = PruneFiles(operationTerminatedPayload);

                    // Concat subscribes each step only after the previous one completes, so
                    // rectification reads the tables before this operation is removed from them.
                    return cleanUpInconsistentOperations.Concat(pruneOperation).Concat(pruneFiles);
                });
        }

        /// <summary>
        /// Emits nothing unless the operation is faulted. Example: failed file hash h lists entries
        /// for A (the terminated operation), B and C. A is excluded, and if B is Processing and C
        /// is Completed, one FileFinished with A's failed file and error is notified, for B's match
        /// only.
        /// </summary>
        private IObservable<Unit> RectifyInconsistentOperations(Operation operation, (OperationTerminated, OperationsTable) operationTerminatedPayload)
        {
            return
                Observable.Return(operation)
                .Where(op => op != null && op.Status == OperationStatus.Faulted)
                .AndQuery<Operation, FilesQueue>(this)
                .Select(payload => payload.Item2.GetData(payload.Item1.FailedFile.Hash))
                .Select(files => files.Select(y => y.OperationId)
                                      .Where(id => id != operationTerminatedPayload.Item1.OperationId))
                .SelectMany(operationsId => operationsId)
                .AndQuery<string, OperationsTable>(this)
                .Select(payload => (payload.Item1, payload.Item2.GetData(payload.Item1).Status))
                .Where(payload => payload.Status == OperationStatus.Processing)
                .Notify(this, _ => new FileFinished(operation.FailedFile, new FileFinishedResult(operation.FileError)));
        }

        private IObservable<Unit> PruneOperation((OperationTerminated, OperationsTable) operationTerminatedPayload)
        {
            return
                Observable.Return(operationTerminatedPayload.Item1)
                .Update<OperationTerminated, OperationsTable>(this, (terminated, operationsQueue) =>
                {
                    // The guard turns a repeated or unknown id into a no-op.
                    if (operationsQueue.ContainsKey(terminated.OperationId))
                    {
                        operationsQueue.Remove(terminated.OperationId);
                    }
                });
        }

        private IObservable<Unit> PruneFiles((OperationTerminated, OperationsTable) operationTerminatedPayload)
        {
            return
                Observable.Return(operationTerminatedPayload.Item1)
                .Update<OperationTerminated, FilesQueue>(this, (progress, filesQueue) =>
                    filesQueue.GetAllKeys()
                    .ToList()
                    .ForEach(fileHash =>
                    {
                        if (!filesQueue.TryGetData(fileHash, out var files))
                        {
                            return;
                        }

                        // Matches are copied first, so removing them does not change the sequence
                        // being enumerated.
                        files.Where(f => f.OperationId == progress.OperationId)
                             .ToList()
                             .ForEach(f => files.Remove(f));

                        // A hash left with an empty list is dropped, so the queue keeps no empty
                        // entries.
                        if (!files.Any())
                        {
                            filesQueue.Remove(fileHash);
                        }
                    })
                );
        }
    }
}
