/*
 * Reacts to each FileFinished event together with the current FilesQueue. On failure it cancels
 * every queued entry under the finished file's hash, sends one OperationFailure per related
 * operation, and then records the outcome in the OperationsTable; on success it only records it.
 * Canceled results and hashes with no queue data are dropped. The work runs on the thread-pool
 * scheduler from the injected provider, and each event is handled in its own inner observable
 * whose output is merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;

namespace Files.Sdk.Flow.Nanos
{
    internal class FinishedProcessor : EventListenerNano<FileFinished>
    {
        private readonly ISchedulerProvider _schedulerProvider;
    
        public FinishedProcessor(ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }
    
        public override IObservable<Unit> Connect()
        {
            return ListenAndQuery<FilesQueue>()
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Select(payload => (payload.Item1, payload.Item2.GetData(payload.Item1.QueueFile.Hash)))
                .Where(payload => !payload.Item1.Result.IsCanceled && payload.Item2 != null)
                .Do(payload =>
                {
                    // Successful files leave the queued entries untouched; only a failure cancels
                    // the other entries of the same hash, and it skips tokens that are already
                    // cancelled.
                    if(payload.Item1.Result.IsSuccess) 
                        return;
                    
                    foreach (var fileFromQueue in payload.Item2)
                    {
                        if(!fileFromQueue.CancellationToken.IsCancellationRequested)
                            fileFromQueue.CancellationToken.Cancel();
                    }
                })
                .Select(payload => (payload.Item1, (IReadOnlyCollection<string>)payload.Item2.Select(f => f.OperationId).ToList()))
                .MergeSelect(fileFinishedPayload =>
                    {
                        var sendOperationFailuresIfNeededObs = 
                            fileFinishedPayload.Item1.Result.IsSuccess 
                                ? Observable.Return(Unit.Default)
                                : SendErrorMessagesForRelatedOperations(fileFinishedPayload);
    
                        // Concat makes the failure notifications complete before the table update
                        // runs, so each OperationFailure is sent before the operations register
                        // the failed file.
                        return Observable.Concat(
                            sendOperationFailuresIfNeededObs,
                            Observable.Return(fileFinishedPayload)
                                .Update<(FileFinished, IReadOnlyCollection<string>), OperationsTable>(this, (payload, operationsQueue) =>
                                {
                                    if (payload.Item1.Result.IsSuccess)
                                        operationsQueue.RegisterFileFinishedWithSuccess(payload.Item2, payload.Item1.QueueFile.Hash,
                                            payload.Item1.QueueFile.Size);
                                    else
                                        operationsQueue.RegisterFileFinishedWithFailure(payload.Item2, payload.Item1.QueueFile,
                                            payload.Item1.Result.Error);
                                }));
                    }
                );
        }
    
        /// <summary>
        /// Fans the failure out to each related operation id, building one OperationFailure from
        /// the file's error message, failure and context together with that id; an empty id list
        /// sends nothing and completes at once.
        /// </summary>
        private IObservable<Unit> SendErrorMessagesForRelatedOperations((FileFinished, IReadOnlyCollection<string>) fileFinishedPayload)
        {
            return Observable
                .Return(fileFinishedPayload)
                .SelectMany(payload => payload.Item2.Select(operationId => (operationId, payload.Item1.Result.Error)))
                .Select(operationsFileFinishedPayload => operationsFileFinishedPayload)
                .Select(operationFileFinishedPayload => operationFileFinishedPayload)
                .Notify(this, operationFileFinishedPayload =>
                    new OperationFailure(operationFileFinishedPayload.Error.Message, operationFileFinishedPayload.Error.Failure,
                        operationFileFinishedPayload.Error.Context, operationFileFinishedPayload.operationId));
        }
    }
}
